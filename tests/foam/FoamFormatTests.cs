using foam_cswrapper;
using Xunit;

namespace BrareMex.Tests.Foam
{
    public class FoamFormatTests
    {
        [Fact]
        public void SocketFlagIsNoFecCode()
        {
            Assert.False(System.Enum.IsDefined(typeof(CsFec.FecErr), (int)FOAM_SOCKET_ERRORS.ESOCK_FLG_DOT_CONS));
        }
    }
}

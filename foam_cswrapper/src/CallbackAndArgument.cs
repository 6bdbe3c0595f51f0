/*
 * Bundles a delegate, its type and a caller-supplied argument, and gives the bundle an identifier
 * held in unmanaged memory until Dispose frees it.
 */
using System;
using System.Runtime.InteropServices;

namespace foam_cswrapper
{
    class CallbackAndArgument : IDisposable
    {
        internal Delegate    CallBack { get; private set; }
        internal object      Argument { get; private set; }
        internal Type        CallBackType { get; private set; }
        internal IntPtr      ID { get; private set; }

        public CallbackAndArgument( Delegate cb, object arg)
            : this(cb, cb.GetType(), arg)
        {
        }

        public CallbackAndArgument(Delegate cb, Type cbtype, object arg)
        {
            CallBack = cb;
            CallBackType = cbtype;
            Argument = arg;
            // The identifier is the first eight characters of a new GUID's text, copied as an ANSI
            // string.
            ID = Marshal.StringToHGlobalAnsi( System.Guid.NewGuid().ToString().Substring(0, 8));
        }

        public void Dispose()
        {
            Marshal.FreeHGlobal(ID);
        }
    }
}

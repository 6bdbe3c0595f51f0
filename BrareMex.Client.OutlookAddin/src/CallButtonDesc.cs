/*
 * Holds one call entry as a number, an optional display name and a flag marking it as a separator.
 * The object is a plain mutable holder: nothing is checked, so null or empty values pass through
 * unchanged.
 */
namespace BrareMex.Client.OutlookAddin
{
    internal class CallButtonDesc
    {
        private bool m_bSeparator = false;
        private string m_sName = string.Empty;
        private string m_sNumber = string.Empty;


        public string Name
        {
            get { return m_sName; }
            set { m_sName = value; }
        }
        public string Number
        {
            get { return m_sNumber; }
            set { m_sNumber = value; }
        }
        public bool Separator
        {
            get { return m_bSeparator; }
            set { m_bSeparator = value; }
        }

        /// <summary>
        /// Constructors without a name set it to string.Empty, not null. Constructors without the
        /// flag set Separator to false.
        /// </summary>
        public CallButtonDesc(string arg_sNumber, string arg_sName)
        {
            m_sName = arg_sName;
            m_bSeparator = false;
            m_sNumber = arg_sNumber;
        }
        /// <summary>
        /// This is the only overload that sets all three fields from arguments. The others fill the
        /// missing field with the defaults described above, and every overload takes the number
        /// first.
        /// </summary>
        public CallButtonDesc(string arg_sNumber, string arg_sName, bool arg_bSeparator)
        {
            m_sName = arg_sName;
            m_bSeparator = arg_bSeparator;
            m_sNumber = arg_sNumber;
        }

        public CallButtonDesc(string arg_sNumber, bool arg_bSeparator)
        {
            m_sName = string.Empty;
            m_bSeparator = arg_bSeparator;
            m_sNumber = arg_sNumber;
        }
        public CallButtonDesc(string arg_sNumber)
        {
            m_sName = string.Empty;
            m_bSeparator = false;
            m_sNumber = arg_sNumber;
        }
    }
}

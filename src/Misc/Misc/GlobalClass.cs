namespace Misc.Misc
{
    /// <summary>
    /// Holds one process-wide string behind a static property. It starts empty, and nothing guards
    /// reads or writes from different threads.
    /// </summary>
    static class GlobalClass
    {
        // define public fields of your class...
        public static string GlobalVar
        {
            // return the value of the member field
            get { return m_globalVar; }

            // assign a value to the member field
            set
            {
                m_globalVar = value;
            }
        }

        // declare a private member field to hold the data
        private static string m_globalVar = "";
    }
}

using System;

namespace WebTestUtils
{
    public class Config
    {
        // Třída uchovávající konfiguraci pro WebTestUtils
        private int thinkTime;
        private int timeOut;
        private string testPath;

        #region Properties

        public int ThinkTime
        {
            get { return thinkTime; }
        }

        public int TimeOut
        {
            get { return timeOut; }
        }

        public string TestPath
        {
            get { return testPath; }
        }

        #endregion

        /// <summary>
        /// Both numbers are parsed leniently here, so a bad value never stops construction.
        /// </summary>
        public Config(string ThinkTime, string TimeOut, string TestPath)
        {
            try
            {
                // A null string converts to 0 without throwing; only non-integer or out-of-range
                // text falls back to 1.
                thinkTime = Convert.ToInt32(ThinkTime);
            }
            catch // pokud neni konverze uspesna, nastavuji na 1
            {
                thinkTime = 1;
            }

            try
            {
                // Null gives 0 here too, as do non-integer or out-of-range text.
                timeOut = Convert.ToInt32(TimeOut);
            }
            catch // pokud neni konverze uspesna, nastavuji na 0
            {
                timeOut = 0;
            }

            // Cesta pro open file webtestu:
            testPath = TestPath;

        }
    }
}

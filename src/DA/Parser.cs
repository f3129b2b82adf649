/*
 * Rewrites fragments of web test XML held as strings, using plain substring searches rather than
 * an XML parser. One shared instance holds the code and signature text of the current extraction
 * rule, validation rule and plugins. The Set methods load that text, and the Register and Insert
 * methods throw until the signature they need is set. Each edit returns its input unchanged when
 * the fragment lacks the expected tag or already contains the signature, so repeated calls on the
 * same text add nothing twice.
 */
using System;
using System.Windows.Forms;
using WebTestUtils.DA;
using WebTestUtils.Properties;

namespace WebTestUtils.DA
{
    /// <summary>
    /// Created only through Instance, so every caller reads and writes the same signature fields.
    /// </summary>
    public class Parser
    {
        #region Constants
        public const String REQUEST_START_TAG = "<Request ";
        public const String REQUEST_END_TAG = "</Request>";

        /// <summary>
        /// The attribute constants end at the opening quote, so IndexOf plus the constant's length
        /// points at the first character of the value.
        /// </summary>
        public const String THINKTIME_START_ATR = "ThinkTime=\"";
        public const String TIMEOUT_START_ATR = "Timeout=\"";
        public const String QUOTES = "\"";

        public const String EXTRACTION_RULES_START_TAG = "<ExtractionRules>";
        public const String EXTRACTION_RULES_END_TAG = "</ExtractionRules>";
        public const String EXTRACTION_RULE_START_TAG = "<ExtractionRule ";

        public const String VALIDATION_RULES_START_TAG = "<ValidationRules>";
        public const String VALIDATION_RULES_END_TAG = "</ValidationRules>";
        public const String VALIDATION_RULE_START_TAG = "<ValidationRule ";

        public const String REQUEST_CALLBACK_START_ATR = "RequestCallbackClass=\"";
        public const String TEST_CASE_CALLBACK_START_ATR = "TestCaseCallbackClass=\"";
        public const String TEST_CASE_START_TAG = "<TestCase ";
        #endregion



        private static Parser instance;
        /// <summary>
        /// Code fields hold the XML that is inserted. The matching SIGN fields hold text whose
        /// presence marks that code as already inserted. An empty SIGN makes the corresponding
        /// Register or Insert call throw.
        /// </summary>
        public String ERROR_EXTRACTOR = " ";
        public String ERROR_EXTRACTOR_SIGN = "";

        public String TITLE_VALIDATOR = "";
        public String TITLE_VALIDATOR_SIGN = "";

        public String REQUEST_CALLBACK_SIGN = "";
        public String TEST_CASE_CALLBACK_SIGN = "";



        private Parser() { }



        public static Parser Instance
        {
            get 
            {
                // Created on first access and kept for the life of the process.
                if (instance == null) instance = new Parser();
                return instance;
            }
        }



        #region Methods
        /// <summary>
        /// Each Set call replaces the previous values for every user of the shared instance.
        /// </summary>
        public void SetValidationObject(Validator ValidationObj)
        {
            TITLE_VALIDATOR = ValidationObj.Code;
            TITLE_VALIDATOR_SIGN = ValidationObj.Signature;
        }
        public void SetExtractionObject(Extractor ExtractionObj)
        {
            ERROR_EXTRACTOR = ExtractionObj.Code;
            ERROR_EXTRACTOR_SIGN = ExtractionObj.Signature;
        }
        public void SetRequestPlugin(RequestPlugIn RequestObj)
        {
            REQUEST_CALLBACK_SIGN = RequestObj.Signature;
        }
        public void SetWebtestPlugin(WebTestPlugIn WebtestObj)
        {
            TEST_CASE_CALLBACK_SIGN = WebtestObj.Signature;
        }

        /// <summary>
        /// Replaces the first ThinkTime value up to the next quote. For example, ThinkTime="0" with
        /// 8 becomes ThinkTime="8". Fragments without the request start tag come back unchanged.
        /// </summary>
        public String ChangeThinkTime(String Data, int ThinkTime)
        {
            if (Data.Contains(REQUEST_START_TAG) == false) return Data;
            String ToFind = THINKTIME_START_ATR;
            int Start = Data.IndexOf(ToFind) + ToFind.Length;
            int Stop = Data.IndexOf(QUOTES, Start);
            return Data.Substring(0, Start) + ThinkTime.ToString() + Data.Substring(Stop);
        }
        /// <summary>
        /// Works the same way as ChangeThinkTime, but on the first Timeout attribute.
        /// </summary>
        public String ChangeTimeout(String Data, int Timeout)
        {
            if (Data.Contains(REQUEST_START_TAG) == false) return Data;
            String ToFind = TIMEOUT_START_ATR;
            int Start = Data.IndexOf(ToFind) + ToFind.Length;
            int Stop = Data.IndexOf(QUOTES, Start);
            return Data.Substring(0, Start) + Timeout.ToString() + Data.Substring(Stop);
        }
        /// <summary>
        /// Overwrites the RequestCallbackClass value with the request signature. This happens only
        /// in a fragment holding the test case start tag that does not already contain the
        /// signature.
        /// </summary>
        public String RegisterRequestPlugin(String Data)
        {
            // The check comes before the tag checks, so an unset signature fails even on text that
            // would otherwise be returned unchanged.
            if (REQUEST_CALLBACK_SIGN == "")
            {
                throw new Exception("Request callback sign was not set!");
            }

            if (Data.Contains(TEST_CASE_START_TAG) == false) return Data;
            if (Data.Contains(REQUEST_CALLBACK_SIGN) == true) return Data;

            String ToFind = REQUEST_CALLBACK_START_ATR;
            int Start = Data.IndexOf(ToFind) + ToFind.Length;
            int Stop = Data.IndexOf(QUOTES, Start);
            return Data.Substring(0, Start) + REQUEST_CALLBACK_SIGN + Data.Substring(Stop);
        }
        /// <summary>
        /// Follows the same rules as RegisterRequestPlugin, applied to TestCaseCallbackClass and
        /// the test case signature.
        /// </summary>
        public String RegisterTestPlugin(string Data)
        {
            if (TEST_CASE_CALLBACK_SIGN == "")
            {
                throw new Exception("Test case callback sign was not set!");
            }

            if (Data.Contains(TEST_CASE_START_TAG) == false) return Data;
            if (Data.Contains(TEST_CASE_CALLBACK_SIGN) == true) return Data;

            String ToFind = TEST_CASE_CALLBACK_START_ATR;
            int Start = Data.IndexOf(ToFind) + ToFind.Length;
            int Stop = Data.IndexOf(QUOTES, Start);
            return Data.Substring(0, Start) + TEST_CASE_CALLBACK_SIGN + Data.Substring(Stop);
        }
        /// <summary>
        /// Places the extractor code before the first existing extraction rule, or before the
        /// closing ExtractionRules tag when that block has no rules. When neither exists, it wraps
        /// the code in a new ExtractionRules block placed before the request end tag.
        /// </summary>
        public String InsertErrorExtractor(String Data)
        {
            if (ERROR_EXTRACTOR_SIGN == "")
            {
                throw new Exception("Extraction rule was not set!");
            }

            // The signature found anywhere in the fragment counts as already inserted.
            if (Data.Contains(ERROR_EXTRACTOR_SIGN)) return Data;

            int Start = Data.IndexOf(EXTRACTION_RULE_START_TAG);
            if (Start == -1) Start = Data.IndexOf(EXTRACTION_RULES_END_TAG);
            if (Start == -1)
            {
                Start = Data.IndexOf(REQUEST_END_TAG);
                // Only indentation and newlines are added around the tags; the extractor code is
                // inserted exactly as stored.
                return Data.Substring(0, Start) + "  " + EXTRACTION_RULES_START_TAG + "\n        " 
                    + ERROR_EXTRACTOR + EXTRACTION_RULES_END_TAG + "\n    " + Data.Substring(Start);
            }

            return Data.Substring(0, Start) + ERROR_EXTRACTOR + Data.Substring(Start);
        }
        /// <summary>
        /// Follows the same placement rules as InsertErrorExtractor, using the validation rule tags
        /// and the title validator text.
        /// </summary>
        public String InsertTitleValidator(String Data)
        {
            if (TITLE_VALIDATOR_SIGN == "")
            {
                throw new Exception("Validation rule was not set!");
            }
            if (Data.Contains(TITLE_VALIDATOR_SIGN)) return Data;

            int Start = Data.IndexOf(VALIDATION_RULE_START_TAG);
            if (Start == -1) Start = Data.IndexOf(VALIDATION_RULES_END_TAG);
            if (Start == -1)
            {
                Start = Data.IndexOf(REQUEST_END_TAG);
                return Data.Substring(0, Start) + "  " + VALIDATION_RULES_START_TAG + "\n        " 
                    + TITLE_VALIDATOR + VALIDATION_RULES_END_TAG + "\n    " + Data.Substring(Start);
            }

            return Data.Substring(0, Start) + TITLE_VALIDATOR + Data.Substring(Start);
        }
        /// <summary>
        /// Rewrites the part of the request Url after the .aspx page so it carries a two-digit test
        /// ID and position. For example, .../app/Page.aspx with TestID 3 and Position 5 becomes
        /// .../app/Page.aspx/T03-05-. Data comes back unchanged when there is no request tag, no
        /// Url attribute or no .aspx page.
        /// </summary>
        public String ChangeURLCounter(String Data, int Position, bool RewriteTestID, int TestID)
        {
            char[] delimiters = new char[] { '-', '_', ' ' };

            if (Data.Contains("<Request") == false) return Data;

            int Start = Data.IndexOf("Url=\"") + 5;
            // A value of 4 means IndexOf returned -1, since -1 + 5 is 4.
            if (Start == 4) return Data;
            int Stop = Data.IndexOf(QUOTES, Start);

            String result = Data.Substring(Start, Stop - Start);

            int findIndex = result.IndexOf(".aspx");
            if (findIndex == -1) return Data;
            int lastIndex = result.LastIndexOf("/", findIndex);
            // A Url with no slash before the page gets one added in front, so result always starts
            // with a slash before the page name.
            if (lastIndex == -1) result = "/" + result;
            else result = result.Substring(lastIndex);
            if (lastIndex != -1) Start += lastIndex; // host and folders before the page stay

            // When no slash follows .aspx there is no counter yet, so a new T-prefixed segment is
            // appended.
            lastIndex = result.IndexOf("/", result.IndexOf(".aspx"));
            if (lastIndex == -1)
            {
                result = result + "/T" + TestID.ToString("00") + "-" + Position.ToString("00") + "-";
            }
            else
            {
                int start = result.IndexOfAny(delimiters, lastIndex); // the counter follows the page
                // Start and stop bracket the position number. In /Page.aspx/T03-05-rest, start is
                // 14 at the first dash and stop is 17 at the second.
                int stop = result.IndexOfAny(delimiters, start + 1);

                if (start == -1) throw new Exception("URL has wrong format: " + result);
                if (stop == -1) stop = result.Length - 1;

                // Rewriting the ID replaces everything from the slash to stop, turning
                // /Page.aspx/T03-05-rest into /Page.aspx/T07-02-rest for TestID 7 and Position 2.
                // Otherwise only the number between start and stop changes, giving
                // /Page.aspx/T03-02-rest.
                if (RewriteTestID == true)
                {
                    lastIndex = result.IndexOf("/", result.IndexOf(".aspx"));
                    result = result.Substring(0, lastIndex + 1) + "T" + TestID.ToString("00") + "-" +
                        Position.ToString("00") + "-" + result.Substring(stop + 1);
                }
                else result = result.Substring(0, start) + "-" + Position.ToString("00") 
                    + "-" + result.Substring(stop + 1);
            }
                        
            // Data before Start keeps the host and folders, and Data from Stop keeps the closing
            // quote and everything after it.
            return Data.Substring(0, Start) + result + Data.Substring(Stop);
        }
        #endregion
    }
}

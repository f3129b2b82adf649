/*
 * Holds one extraction rule read from configuration, namely its name, signature and code, set once
 * in the constructor and exposed read-only; Program builds one per row of the Extractor table.
 */
namespace WebTestUtils
{
    // Třída uchovávající konfiguraci extraktoru
    public class Extractor
    {
        private string name;
        private string signature;
        private string code;

        #region Properties

        public string Name
        {
            get { return name; }
        }

        public string Signature
        {
            get { return signature; }
        }

        public string Code
        {
            get { return code; }
        }
        #endregion

        public Extractor(string Name, string Signature, string Code)
        {
            this.name = Name;
            this.signature = Signature;
            this.code = Code;
        }
    }
}

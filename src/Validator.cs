/*
 * Holds one validation rule read from configuration, namely its name, signature and code, set once
 * in the constructor and exposed read-only; Program builds one per row of the Validator table.
 */
namespace WebTestUtils
{
    // Třída uchovávající konfiguraci validátoru
    public class Validator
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

        public Validator(string Name, string Signature, string Code)
        {
            this.name = Name;
            this.signature = Signature;
            this.code = Code;
        }
    }
}

/*
 * Holds one webtest plug-in entry from configuration as a name and signature, fixed at
 * construction and read-only; Program builds one per WebTestPlugIn table row.
 */
namespace WebTestUtils
{
    // Třída uchovávající konfiguraci webtest plug inu
    public class WebTestPlugIn
    {
        private string name;
        private string signature;

        #region Properties

        public string Name
        {
            get { return name; }
        }

        public string Signature
        {
            get { return signature; }
        }

        #endregion

        public WebTestPlugIn(string Name, string Signature)
        {
            this.name = Name;
            this.signature = Signature;
        }
    }
}

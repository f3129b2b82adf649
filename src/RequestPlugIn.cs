/*
 * Holds one request plug-in entry from configuration as a name and signature, fixed at
 * construction and read-only; Program builds one per RequestPlugIn table row.
 */
namespace WebTestUtils
{
    // Třída uchovávající konfiguraci reguest plug inu
    public class RequestPlugIn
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

        public RequestPlugIn(string Name, string Signature)
        {
            this.name = Name;
            this.signature = Signature;
        }
    }
}

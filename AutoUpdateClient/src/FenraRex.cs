/*
 * A client proxy and the XML data types it exchanges with the update service. Each public method
 * of FenraRex packs its arguments into an object array in parameter order. It passes them with the
 * operation name to SoapHttpClientProtocol.Invoke, then casts the first element of the returned
 * array to its declared result type. XmlSerializer fills the classes below from the response body.
 * Element names come from the property names and the namespace comes from XmlType, so both must
 * match what the service writes, or properties keep their defaults. AppInfo extends AppBase, and
 * XmlInclude on AppBase lets an element typed as the base be read as AppInfo.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace AutoUpdateClient.FenraRex
{
    /// <summary>
    /// SOAP client of the FenraRex update web service, with the operations that Checker calls. The
    /// default Url is the service's stand-in on this machine; Checker.Adres sets another.
    /// </summary>
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [WebServiceBinding(Name = "FenraRexSoap", Namespace = "http://tempuri.org/")]
    public partial class FenraRex : SoapHttpClientProtocol
    {
        public FenraRex()
        {
            // Invoke reads Url at each call, so a Url assigned after construction, as through
            // Checker.Adres, redirects every later call.
            this.Url = "http://127.0.0.1:5080/FenraRex.asmx";
        }

        /// <summary>
        /// The action, the literal use and the wrapped style fix the wire format. Parameters travel
        /// as child elements named after the C# parameters, under an element named after the
        /// operation, so renaming a parameter changes the XML and the service no longer receives
        /// that value.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/GetProgramInfo", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public ProgramInfo GetProgramInfo(string name)
        {
            // Invoke blocks until the reply arrives. A SOAP fault surfaces as SoapException and an
            // HTTP or network failure as WebException, so transport errors reach the caller as
            // exceptions, never as a null result.
            object[] results = this.Invoke("GetProgramInfo", new object[] { name });
            // results[0] is null when the reply carries no result object. Updater.Test and the
            // example program treat that as an unknown program.
            return ((ProgramInfo)(results[0]));
        }

        [SoapDocumentMethod("http://tempuri.org/GetNewestVersion", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public AppBase GetNewestVersion(string name, string version)
        {
            // The declared type is AppBase, but XmlInclude lets the serializer return an AppInfo
            // when the reply marks the element with xsi:type. Test the type before casting to
            // AppInfo.
            object[] results = this.Invoke("GetNewestVersion", new object[] { name, version });
            return ((AppBase)(results[0]));
        }

        [SoapDocumentMethod("http://tempuri.org/IsCriticalPatchAvailable", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool IsCriticalPatchAvailable(string name, string version)
        {
            object[] results = this.Invoke("IsCriticalPatchAvailable", new object[] { name, version });
            return ((bool)(results[0]));
        }

        [SoapDocumentMethod("http://tempuri.org/GetUpdateInfo", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public AppInfo GetUpdateInfo(string name, string version)
        {
            object[] results = this.Invoke("GetUpdateInfo", new object[] { name, version });
            return ((AppInfo)(results[0]));
        }

        /// <summary>
        /// The operation name must stay exactly as the service spells it, here in the action, in
        /// the Invoke call and as the wrapper element. SOAP dispatch matches these strings
        /// literally.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/IsRecomendedPatchAvailable", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool IsRecomendedPatchAvailable(string name, string version)
        {
            object[] results = this.Invoke("IsRecomendedPatchAvailable", new object[] { name, version });
            return ((bool)(results[0]));
        }

        [SoapDocumentMethod("http://tempuri.org/GetMarketingInfo", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public MarketingInfo[] GetMarketingInfo(int[] progid, int last)
        {
            // Both arguments are sent unchanged. An int array is written as a list of int child
            // elements inside the progid element.
            object[] results = this.Invoke("GetMarketingInfo", new object[] { progid, last });
            return ((MarketingInfo[])(results[0]));
        }
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public partial class ProgramInfo
    {
        /// <summary>
        /// XmlSerializer reads and writes the public properties, not these backing fields. Renaming
        /// a field is invisible on the wire, but renaming a property changes the element it binds
        /// to.
        /// </summary>
        private int updPeriodField;

        private int idField;

        private string nameField;

        private string fullNameField;

        /// <summary>
        /// The example program prints this value as a number of days.
        /// </summary>
        public int UpdPeriod
        {
            get
            {
                return this.updPeriodField;
            }
            set
            {
                this.updPeriodField = value;
            }
        }

        /// <summary>
        /// This is the id the example program passes in the progid array of GetMarketingInfo.
        /// </summary>
        public int Id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        public string FullName
        {
            get
            {
                return this.fullNameField;
            }
            set
            {
                this.fullNameField = value;
            }
        }
    }

    [XmlInclude(typeof(AppInfo))]
    [XmlType(Namespace = "http://tempuri.org/")]
    public partial class AppBase
    {
        private string nameField;

        private string linkField;

        private string monitField;

        private string descriptionField;

        /// <summary>
        /// Name carries a version string, not a program name: Updater copies it into
        /// UpdateInfo.Version.
        /// </summary>
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        public string Link
        {
            get
            {
                return this.linkField;
            }
            set
            {
                this.linkField = value;
            }
        }

        public string Monit
        {
            get
            {
                return this.monitField;
            }
            set
            {
                this.monitField = value;
            }
        }

        public string Description
        {
            get
            {
                return this.descriptionField;
            }
            set
            {
                this.descriptionField = value;
            }
        }
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public partial class AppInfo : AppBase
    {
        private string[] versionsField;

        private bool isCriticalField;

        private string updateurlField;

        /// <summary>
        /// This is the list of version strings. When the reply has no Versions element, the
        /// property stays null rather than becoming an empty array.
        /// </summary>
        public string[] Versions
        {
            get
            {
                return this.versionsField;
            }
            set
            {
                this.versionsField = value;
            }
        }

        public bool IsCritical
        {
            get
            {
                return this.isCriticalField;
            }
            set
            {
                this.isCriticalField = value;
            }
        }

        /// <summary>
        /// Updater copies this into UpdateInfo.UpdateUrl. The example program takes the last
        /// segment of its path as the local file name for the download.
        /// </summary>
        public string Updateurl
        {
            get
            {
                return this.updateurlField;
            }
            set
            {
                this.updateurlField = value;
            }
        }
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public partial class MarketingInfo
    {
        private int[] programsField;

        private int idField;

        private string nameField;

        private string descriptionField;

        private string linkField;

        public int[] Programs
        {
            get
            {
                return this.programsField;
            }
            set
            {
                this.programsField = value;
            }
        }

        public int Id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        public string Description
        {
            get
            {
                return this.descriptionField;
            }
            set
            {
                this.descriptionField = value;
            }
        }

        public string Link
        {
            get
            {
                return this.linkField;
            }
            set
            {
                this.linkField = value;
            }
        }
    }
}

/*
 * Reads an EspressoFunction request document, calls a metadata web API through EspressoCalls, and
 * returns the component properties as XML built by hand. Both public methods catch every exception
 * and return "ERROR: " plus the message instead of throwing, so callers must check for that prefix
 * before treating the result as XML. A private helper reads a view's .cshtml text from an
 * assembly's embedded resources.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using RalneVio.Classes.EspressoClasses;
using System.Collections.Specialized;

namespace RalneVio.Classes
{
    /// <summary>
    /// Handle only the Espresso MD class
    /// </summary>
    public class EspressoModelParser
    {

        /// <summary>
        /// Builds the resource name from the assembly file name without its extension, e.g.
        /// "bin/App.dll", "Home" and "Index" give "App.Views.Home.Index.cshtml". It returns an
        /// empty string when the assembly has no such resource.
        /// </summary>
        private string GetCshtmlContent(string ViewName, string ControllerName, Assembly CurrentAssembly, string AssemblyPath)
        {
            try
            {
                var targetName = Path.GetFileNameWithoutExtension(AssemblyPath) + ".Views." +  ControllerName + "." + ViewName + ".cshtml";
                var resources = CurrentAssembly.GetManifestResourceNames();
                if (resources.Contains(targetName))
                {
                    using (var stream = CurrentAssembly.GetManifestResourceStream(targetName))
                    {
                        using (var reader = new StreamReader(stream))
                        {
                            return reader.ReadToEnd();
                        }
                    }
                }
                else
                {
                    return "";
                }

            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Missing BaseAddress, ComponentId or BELMEVELCompany elements become empty strings. A
        /// missing EspressoFunction root makes xmlRequest null, and the resulting
        /// NullReferenceException comes back as an "ERROR: " string.
        /// </summary>
        public string GetPropertiesInModel(XDocument MainDoc)
        {
            try
            {
                XElement xmlRequest = MainDoc.Element("EspressoFunction");
                
                string baseAddress = string.Empty;
                if (xmlRequest.Element("BaseAddress") != null)
                {
                    baseAddress = xmlRequest.Element("BaseAddress").Value;
                }

                string componentId = string.Empty;
                if (xmlRequest.Element("ComponentId") != null)
                {
                    componentId = xmlRequest.Element("ComponentId").Value;
                }

                string companyCode = string.Empty;
                if (xmlRequest.Element("BELMEVELCompany") != null)
                {
                    companyCode = xmlRequest.Element("BELMEVELCompany").Value;

                }

                // The query values sent with the GET call; CallerId is always empty.
                NameValueCollection keyValues = new NameValueCollection();
                keyValues["CallerId"] = "";
                keyValues["ComponentId"] = componentId;
                keyValues["CompanyCode"] = companyCode;

                EspressoCalls ecCaller = new EspressoCalls(baseAddress);

                EspressoClasses.EspressoModel emd = new EspressoClasses.EspressoModel(ecCaller.CallWebApi("/api/MetadataWeb/GetPropertiesInComponent", "GET", keyValues));

                // A service-reported error is thrown so that the catch below returns it as "ERROR:
                // " text.
                if (!string.IsNullOrEmpty(emd.ErrorMessage))
                {
                    throw new Exception(emd.ErrorMessage);
                }

                StringBuilder mainSB = new StringBuilder();
                mainSB.Append("<EspressoModel>");

                // ComponentId, ComponentType and Description are wrapped in CDATA, while Name is
                // written as is.
                mainSB.AppendFormat("<ComponentId><![CDATA[{0}]]></ComponentId>", emd.ComponentId);
                mainSB.AppendFormat("<ComponentType><![CDATA[{0}]]></ComponentType>", emd.ComponentType);
                mainSB.Append("<ModelProperties>");

                foreach (EspressoPropertyModel item in emd.Properties)
                {
                    mainSB.Append("<Property>");

                    mainSB.AppendFormat("<Name>{0}</Name>", item.Name);
                    mainSB.AppendFormat("<Description><![CDATA[{0}]]></Description>", item.Description);

                    mainSB.Append("</Property>");
                }

                // For these three component IDs, two fixed warehouse search properties are added
                // after the ones returned by the service.
                if (componentId == "005032" || componentId == "005025" || componentId == "005028")
                {
                    mainSB.Append("<Property>");

                    mainSB.Append("<Name>SearchWarehouse</Name>");
                    mainSB.Append("<Description>Search warehouse code</Description>");

                    mainSB.Append("</Property>");

                    mainSB.Append("<Property>");

                    mainSB.Append("<Name>SearchWarehouseName</Name>");
                    mainSB.Append("<Description>Search warehouse description</Description>");

                    mainSB.Append("</Property>");
                }

                mainSB.Append("</ModelProperties>");

                mainSB.Append("</EspressoModel>");

                return mainSB.ToString();
            }
            catch (Exception ex)
            {
                return "ERROR: " + ex.Message;
            }
        }

        /// <summary>
        /// Sends the ComponentId element's value under the key ComponentIds to the plural endpoint,
        /// and writes one EspressoModel element per returned model inside EspressoModels.
        /// </summary>
        public string GetPropertiesInModels(XDocument MainDoc)
        {
            try
            {
                XElement xmlRequest = MainDoc.Element("EspressoFunction");

                string baseAddress = string.Empty;
                if (xmlRequest.Element("BaseAddress") != null)
                {
                    baseAddress = xmlRequest.Element("BaseAddress").Value;
                }

                string componentId = string.Empty;
                if (xmlRequest.Element("ComponentId") != null)
                {
                    componentId = xmlRequest.Element("ComponentId").Value;
                }

                NameValueCollection keyValues = new NameValueCollection();
                keyValues["CallerId"] = "";
                keyValues["ComponentIds"] = componentId;

                EspressoCalls ecCaller = new EspressoCalls(baseAddress);

                List<EspressoClasses.EspressoModel> emds = EspressoClasses.EspressoModel.ParseModels(ecCaller.CallWebApi("/api/MetadataWeb/GetPropertiesInComponents", "GET", keyValues));
                StringBuilder mainSB = new StringBuilder();
                mainSB.Append("<EspressoModels>");


                foreach (EspressoClasses.EspressoModel emd in emds)
                {
                    mainSB.Append("<EspressoModel>");

                    // An error on any one model discards the whole output built so far and ends in
                    // the "ERROR: " result.
                    if (!string.IsNullOrEmpty(emd.ErrorMessage))
                    {
                        throw new Exception(emd.ErrorMessage);
                    }
                
                    mainSB.AppendFormat("<ComponentId><![CDATA[{0}]]></ComponentId>", emd.ComponentId);
                    mainSB.AppendFormat("<ComponentType><![CDATA[{0}]]></ComponentType>", emd.ComponentType);
                    mainSB.Append("<ModelProperties>");


                    foreach (EspressoPropertyModel item in emd.Properties)
                    {
                        mainSB.Append("<Property>");

                        mainSB.AppendFormat("<Name>{0}</Name>", item.Name);
                        mainSB.AppendFormat("<Description><![CDATA[{0}]]></Description>", item.Description);

                        mainSB.Append("</Property>");
                    }

                    mainSB.Append("</ModelProperties>");

                    mainSB.Append("</EspressoModel>");
                }

                mainSB.Append("</EspressoModels>");

                return mainSB.ToString();
            }
            catch (Exception ex)
            {
                return "ERROR: " + ex.Message;
            }
        }
    }
}

/*
 * Builds component models, each with an id, a type and named, described properties, from JSON
 * data. ParseModels makes one model per array element, while a JSON object is only checked for an
 * error message, which is thrown. Failures inside one element stay on that model's ErrorMessage
 * rather than being thrown.
 */
using System;
using System.Collections.Generic;
using RalneVio.Classes.Json;

namespace RalneVio.Classes.EspressoClasses
{
    public class EspressoModel
    {
        public EspressoModel(IJson DataIn)
        {
            try
            {
                // Properties is set before anything can throw, so it is never null, even when
                // construction fails.
                this.Properties = new List<EspressoPropertyModel>();

                dynamic InList = DataIn.Dynamic;
                if (InList != null)
                {
                    if (InList.ErrorMessage.Exists())
                    {
                        this.ErrorMessage = (string)(InList.ErrorMessage.Value());
                    }

                    // Fields are read only when no non-empty error message was found, so a model
                    // carrying an error keeps a null id and type.
                    if(string.IsNullOrEmpty(this.ErrorMessage))
                    {
                        this.ComponentId = (string)(InList.ComponentId.Value());
                        this.ComponentType = (string)(InList.ComponentType.Value());
                        foreach (dynamic item in InList.Properties)
                        {
                            this.Properties.Add(new EspressoPropertyModel() { Name = (string)item.Name.Value(), Description = (string)item.Description.Value() });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing field, is stored here instead of propagating, so
                // ParseModels still adds the model.
                this.ErrorMessage = ex.Message;
            }
        }

        public string ComponentId { get; set; }
        public string ComponentType { get; set; }
        public List<EspressoPropertyModel> Properties { get; set; }
        public string ErrorMessage { get; set; }

        public static List<EspressoModel> ParseModels(IJson DataIn)
        {
            try
            {
                List<EspressoModel> list = new List<EspressoModel>();

                if (DataIn is JsonArray)
                {
                    foreach (IJson item in (JsonArray)DataIn)
                    {
                        EspressoModel data = new EspressoModel(item);
                        list.Add(data);
                    }
                }
                else if (DataIn is JsonObject)
                {
                    dynamic o = DataIn.Dynamic;
                    if (o.ErrorMessage.Exists())
                    {
                        string ErrorMessage = (string)(o.ErrorMessage.Value());
                        if (!string.IsNullOrEmpty(ErrorMessage))
                        {
                            throw new Exception(ErrorMessage);
                        }
                    }
                }

                // Input that is neither an array nor an object, or an object without a non-empty
                // error message, returns an empty list.
                return list;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}

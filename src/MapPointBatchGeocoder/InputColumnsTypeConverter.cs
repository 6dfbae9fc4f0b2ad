using System;
using System.Collections;
using System.Collections.Generic;

using System.Reflection;
using System.ComponentModel;

using Microsoft.SqlServer.Dts.Pipeline.Wrapper;

namespace MapPointBatchGeocoder
{
    // This class enables us to populate a dropdown with list of input columns
    public sealed class InputColumnsTypeConverter : TypeConverter
    {
        /// <summary>
        /// A single shared empty list, returned whenever the component metadata cannot be found.
        /// </summary>
        private static StandardValuesCollection svc = new StandardValuesCollection(new ArrayList());

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        // Get a list of available input columns in this component (the geocoder data flow transformation)
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            if(context == null)
            {
                return svc;
            }
            if(context.Instance == null)
            {
                return svc;
            }
            // Reached through reflection: the edited object must expose DtsComponentMetadata typed
            // as IDTSComponentMetaData100.
            PropertyInfo propInfo = context.Instance.GetType().GetProperty("DtsComponentMetadata", typeof(IDTSComponentMetaData100));
            if(propInfo == null)
            {       
                return svc;
            }
            else
            {
                IDTSComponentMetaData100 comp = propInfo.GetValue(context.Instance, null) as IDTSComponentMetaData100;
                if(comp == null)
                {
                    return svc;
                }
                else
                {
                    List<string> strList = new List<string>();

                    // Add a blank list item so that the user can blank out the column name after having set it earlier
                    strList.Add("<Blank>");

                    // Only the first input is listed, and this throws if the component has no
                    // inputs.
                    foreach (IDTSInputColumn100 col in comp.InputCollection[0].InputColumnCollection)
                    {
                        strList.Add(col.Name);
                    }

                    // Sort the names so that the dropdown lists them in alphabetical order.
                    strList.Sort();
                    // The <Blank> entry is sorted along with the rest, so its place depends on the
                    // column names.
                    return new StandardValuesCollection(strList);
                }                            
            }
        }      
    }    
}

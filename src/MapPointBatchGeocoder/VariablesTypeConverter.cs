using System;
using System.Collections;
using System.Collections.Generic;

using System.Reflection;
using System.ComponentModel;

using Microsoft.SqlServer.Dts.Runtime;

namespace MapPointBatchGeocoder
{
    // This class enables us to populate a dropdown with list of runtime variables.        
    public sealed class VariablesTypeConverter : TypeConverter
    {
        /// <summary>
        /// A single shared empty list, returned whenever the variables cannot be found.
        /// </summary>
        private static StandardValuesCollection svc = new StandardValuesCollection(new ArrayList());

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        // Get a list of available variables in this component (the geocoder data flow transformation)
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            if (context == null)
            {
                return svc;
            }
            if (context.Instance == null)
            {
                return svc;
            }
            // Reached through reflection: the edited object must expose a PipelineTask property of
            // type TaskHost, or the list stays empty.
            PropertyInfo propInfo = context.Instance.GetType().GetProperty("PipelineTask", typeof(TaskHost));
            if (propInfo == null)
            {
                return svc;
            }
            else
            {
                TaskHost comp = propInfo.GetValue(context.Instance, null) as TaskHost;
                if (comp == null)
                {
                    return svc;
                }
                else
                {
                    List<string> strList = new List<string>();
                    foreach (Variable var in comp.Variables)
                    {
                        // System variables are left out, so only user variables appear in the
                        // list.
                        if (!var.SystemVariable)                // We can't modify system variables, so don't display them!
                        {
                            strList.Add(var.QualifiedName);
                        }
                    }

                    // Sort the names so that the dropdown lists them in alphabetical order.
                    strList.Sort();
                    return new StandardValuesCollection(strList);
                }
            }
        }
    }
}

// Stand-in for SQL Server Integration Services (SSIS), the host program that loads this
// transformation and that can't run here: the package's variables, as the component and its
// variable type converter reach them. Where SSIS has an interface, a class stands in.
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.SqlServer.Dts.Runtime;

namespace Microsoft.SqlServer.Dts.Runtime
{
    public class Variable
    {
        public Variable(string nameSpace, string name, object value)
        {
            Namespace = nameSpace;
            Name = name;
            Value = value;
        }

        public string Namespace { get; private set; }
        public string Name { get; private set; }
        public object Value { get; set; }
        public string QualifiedName { get { return Namespace + "::" + Name; } }
        public bool SystemVariable { get { return Namespace == "System"; } }
    }

    // Found by qualified name ("User::Name") or by name alone; a name that no variable has throws.
    public class Variables : IEnumerable
    {
        internal readonly List<Variable> items = new List<Variable>();

        public Variable Add(string nameSpace, string name, object value)
        {
            Variable variable = new Variable(nameSpace, name, value);
            items.Add(variable);
            return variable;
        }

        public Variable this[object index]
        {
            get
            {
                Variable variable = items.Find(v => Equals(v.QualifiedName, index) || Equals(v.Name, index));
                if (variable == null) throw new ArgumentException("No variable is named '" + index + "'.");
                return variable;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class TaskHost
    {
        private readonly Variables variables = new Variables();
        public Variables Variables { get { return variables; } }
    }
}

namespace Microsoft.SqlServer.Dts.Runtime.Wrapper
{
    public enum DataType
    {
        DT_WSTR,
        DT_IMAGE
    }

    public class IDTSVariables100 : Variables
    {
        // Releases the locks: the variables can't be read through this collection any more.
        public void Unlock()
        {
            items.Clear();
        }
    }

    // Hands out the variables locked since the last GetVariables.
    public class IDTSVariableDispenser100
    {
        private readonly Variables package;
        private readonly List<string> locked = new List<string>();

        public IDTSVariableDispenser100(Variables package)
        {
            this.package = package;
        }

        public void LockForRead(string variable)
        {
            locked.Add(variable);
        }

        public void GetVariables(out IDTSVariables100 variables)
        {
            variables = new IDTSVariables100();
            foreach (string name in locked)
            {
                variables.items.Add(package[name]);
            }
            locked.Clear();
        }
    }
}

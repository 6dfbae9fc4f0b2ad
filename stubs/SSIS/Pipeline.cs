// Stand-in for SQL Server Integration Services (SSIS), the host program that loads this
// transformation and that can't run here: only the data flow object-model types and members that
// the component and its type converters call, kept in memory so that a program or a test can do
// the host's part. Where SSIS has an interface that nothing here implements, a class stands in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Microsoft.SqlServer.Dts.Pipeline
{
    public enum ComponentType
    {
        Transform
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DtsPipelineComponentAttribute : Attribute
    {
        public string DisplayName { get; set; }
        public ComponentType ComponentType { get; set; }
    }

    public class PipelineComponent
    {
        public IDTSComponentMetaData100 ComponentMetaData { get; set; }
        public IDTSVariableDispenser100 VariableDispenser { get; set; }
        public IDTSBufferManager100 BufferManager { get; set; }

        // A new component gets one input and one output, synchronous with that input.
        public virtual void ProvideComponentProperties()
        {
            ComponentMetaData.InputCollection.RemoveAll();
            ComponentMetaData.OutputCollection.RemoveAll();
            ComponentMetaData.CustomPropertyCollection.RemoveAll();
            ComponentMetaData.OutputCollection.New().SynchronousInputID = ComponentMetaData.InputCollection.New().ID;
        }

        public virtual DTSValidationStatus Validate()
        {
            return DTSValidationStatus.VS_ISVALID;
        }

        public virtual void ReinitializeMetaData() { }
        public virtual void PreExecute() { }
        public virtual void PostExecute() { }
        public virtual void PrimeOutput(int outputs, int[] outputIDs, PipelineBuffer[] buffers) { }
        public virtual void ProcessInput(int inputID, PipelineBuffer buffer) { }
    }

    // Rows in memory, one place per column. AddRow appends a row and makes it the current one;
    // NextRow walks the rows from the first.
    public class PipelineBuffer
    {
        private readonly List<object[]> rows = new List<object[]>();
        private readonly int columnCount;
        private int current = -1;
        private int next;

        public PipelineBuffer(int columnCount, bool endOfRowset = false)
        {
            this.columnCount = columnCount;
            EndOfRowset = endOfRowset;
        }

        public bool EndOfRowset { get; private set; }

        public object this[int columnIndex]
        {
            get { return rows[current][columnIndex]; }
            set { rows[current][columnIndex] = value; }
        }

        public bool NextRow()
        {
            if (next >= rows.Count) return false;
            current = next++;
            return true;
        }

        public void AddRow()
        {
            rows.Add(new object[columnCount]);
            current = rows.Count - 1;
        }

        public void SetNull(int columnIndex)
        {
            rows[current][columnIndex] = null;
        }

        public void SetEndOfRowset()
        {
            EndOfRowset = true;
        }
    }

    // The designer's side: the context that its property grid hands to a property's type
    // converter, whose instance exposes the data flow task and the component's metadata.
    public class DesignerContext : ITypeDescriptorContext
    {
        public TaskHost PipelineTask { get; set; }
        public IDTSComponentMetaData100 DtsComponentMetadata { get; set; }
        public object Instance { get { return this; } }
        public IContainer Container { get { return null; } }
        public PropertyDescriptor PropertyDescriptor { get { return null; } }
        public bool OnComponentChanging() { return true; }
        public void OnComponentChanged() { }
        public object GetService(Type serviceType) { return null; }
    }
}

namespace Microsoft.SqlServer.Dts.Pipeline.Wrapper
{
    public enum DTSValidationStatus
    {
        VS_ISVALID,
        VS_NEEDSNEWMETADATA
    }

    public enum DTSCustomPropertyExpressionType
    {
        CPET_NONE,
        CPET_NOTIFY
    }

    // Every metadata object gets an ID unique in the process; a column's ID is its lineage ID and
    // an input's or output's ID names its buffer.
    public class DtsObject
    {
        private static int lastID;

        public DtsObject()
        {
            ID = System.Threading.Interlocked.Increment(ref lastID);
        }

        public int ID { get; private set; }
        public string Name { get; set; }
    }

    // Indexed by place or by name; a name that no item has throws.
    public class DtsCollection<T> : IEnumerable where T : DtsObject, new()
    {
        private readonly List<T> items = new List<T>();

        public int Count { get { return items.Count; } }

        public T this[object index]
        {
            get
            {
                if (index is int) return items[(int)index];
                T item = items.Find(i => Equals(i.Name, index));
                if (item == null) throw new ArgumentException("No item is named '" + index + "'.");
                return item;
            }
        }

        public T New()
        {
            T item = new T();
            items.Add(item);
            return item;
        }

        public void RemoveAll()
        {
            items.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class DtsColumn : DtsObject
    {
        public int LineageID { get { return ID; } }
        public DataType DataType { get; private set; }
        public int Length { get; private set; }
        public int Precision { get; private set; }
        public int Scale { get; private set; }
        public int CodePage { get; private set; }

        public void SetDataTypeProperties(DataType dataType, int length, int precision, int scale, int codePage)
        {
            DataType = dataType;
            Length = length;
            Precision = precision;
            Scale = scale;
            CodePage = codePage;
        }
    }

    public class IDTSInputColumn100 : DtsColumn { }
    public class IDTSOutputColumn100 : DtsColumn { }
    public class IDTSInputColumnCollection100 : DtsCollection<IDTSInputColumn100> { }
    public class IDTSOutputColumnCollection100 : DtsCollection<IDTSOutputColumn100> { }

    public class IDTSInput100 : DtsObject
    {
        private readonly IDTSInputColumnCollection100 columns = new IDTSInputColumnCollection100();
        public IDTSInputColumnCollection100 InputColumnCollection { get { return columns; } }
        public int Buffer { get { return ID; } }
    }

    public class IDTSOutput100 : DtsObject
    {
        private readonly IDTSOutputColumnCollection100 columns = new IDTSOutputColumnCollection100();
        public IDTSOutputColumnCollection100 OutputColumnCollection { get { return columns; } }
        public int Buffer { get { return ID; } }
        public int SynchronousInputID { get; set; }
    }

    public class IDTSInputCollection100 : DtsCollection<IDTSInput100> { }
    public class IDTSOutputCollection100 : DtsCollection<IDTSOutput100> { }

    public class IDTSCustomProperty100 : DtsObject
    {
        public string Description { get; set; }
        public object Value { get; set; }
        public DTSCustomPropertyExpressionType ExpressionType { get; set; }
        public string TypeConverter { get; set; }
    }

    public class IDTSCustomPropertyCollection100 : DtsCollection<IDTSCustomProperty100> { }

    public class IDTSComponentMetaData100 : DtsObject
    {
        private readonly IDTSInputCollection100 inputs = new IDTSInputCollection100();
        private readonly IDTSOutputCollection100 outputs = new IDTSOutputCollection100();
        private readonly IDTSCustomPropertyCollection100 properties = new IDTSCustomPropertyCollection100();

        public IDTSInputCollection100 InputCollection { get { return inputs; } }
        public IDTSOutputCollection100 OutputCollection { get { return outputs; } }
        public IDTSCustomPropertyCollection100 CustomPropertyCollection { get { return properties; } }

        // What FireCustomEvent and PostLogMessage were given, as "name: text".
        public readonly List<string> Events = new List<string>();
        public readonly List<string> LogMessages = new List<string>();

        // The host adds every input column itself, so none is ever invalid.
        public bool AreInputColumnsValid { get { return true; } }
        public void RemoveInvalidInputColumns() { }

        public void FireCustomEvent(string eventName, string eventText, ref object[] arguments, string subComponent, ref bool fireAgain)
        {
            Events.Add(eventName + ": " + eventText);
        }

        public void PostLogMessage(string eventName, string sourceName, string messageText, DateTime startTime, DateTime endTime, int dataCode, ref byte[] dataBytes)
        {
            LogMessages.Add(eventName + ": " + messageText);
        }
    }

    // A column's place in a buffer is its place in the column collection of the input or output
    // that owns the buffer.
    public class IDTSBufferManager100
    {
        private readonly IDTSComponentMetaData100 metaData;

        public IDTSBufferManager100(IDTSComponentMetaData100 metaData)
        {
            this.metaData = metaData;
        }

        public int FindColumnByLineageID(int hBufferType, int lineageID)
        {
            foreach (IDTSInput100 input in metaData.InputCollection)
            {
                if (input.Buffer == hBufferType) return PlaceOf(input.InputColumnCollection, lineageID);
            }
            foreach (IDTSOutput100 output in metaData.OutputCollection)
            {
                if (output.Buffer == hBufferType) return PlaceOf(output.OutputColumnCollection, lineageID);
            }
            throw new ArgumentException("No input or output has buffer " + hBufferType + ".");
        }

        private static int PlaceOf(IEnumerable columns, int lineageID)
        {
            int place = 0;
            foreach (DtsColumn column in columns)
            {
                if (column.LineageID == lineageID) return place;
                place++;
            }
            throw new ArgumentException("No column has lineage ID " + lineageID + ".");
        }
    }
}

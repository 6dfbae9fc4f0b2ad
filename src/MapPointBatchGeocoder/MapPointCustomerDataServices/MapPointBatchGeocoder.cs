#region l

namespace MapPointBatchGeocoder.MapPointCustomerDataServices {
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3031")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://s.mappoint.net/mappoint-30/")]
    public enum GeocodingLevel {
        
        /// <remarks/>
        Street,
        
        /// <remarks/>
        PostalCode,
        
        /// <remarks/>
        City,
        
        /// <remarks/>
        Subdivision,
        
        /// <remarks/>
        CountryRegion,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3031")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://s.mappoint.net/mappoint-30/")]
    public enum GeometryType {
        
        /// <remarks/>
        Point,
        
        /// <remarks/>
        Polygon,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3031")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://s.mappoint.net/mappoint-30/")]
    public enum JobState {
        
        /// <remarks/>
        Loading,
        
        /// <remarks/>
        Pending,
        
        /// <remarks/>
        InProcess,
        
        /// <remarks/>
        CompletedSuccess,
        
        /// <remarks/>
        CompletedPartialSuccess,
        
        /// <remarks/>
        CompletedInvalid,
        
        /// <remarks/>
        CompletedFailure,
        
        /// <remarks/>
        Expired,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3031")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://s.mappoint.net/mappoint-30/")]
    public enum LocationDataEnvironment {
        
        /// <remarks/>
        Staging,
        
        /// <remarks/>
        Service,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3031")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://s.mappoint.net/mappoint-30/")]
    public enum FileFormat {
        
        /// <remarks/>
        AccessXml2003,
        
        /// <remarks/>
        AccessXml2002,
        
        /// <remarks/>
        TabDelimitedTextLatin1,
        
        /// <remarks/>
        PipeDelimitedTextLatin1,
        
        /// <remarks/>
        CommaDelimitedTextLatin1,
        
        /// <remarks/>
        TabDelimitedTextUTF8,
        
        /// <remarks/>
        PipeDelimitedTextUTF8,
        
        /// <remarks/>
        CommaDelimitedTextUTF8,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3031")]
    public delegate void GetDownloadFileURLCompletedEventHandler(object sender, GetDownloadFileURLCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3031")]
    public delegate void StartBatchGeocodeCompletedEventHandler(object sender, StartBatchGeocodeCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3031")]
    public delegate void GetJobStateCompletedEventHandler(object sender, GetJobStateCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3031")]
    public delegate void CopyDataSourceCompletedEventHandler(object sender, CopyDataSourceCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3031")]
    public delegate void DeleteDataSourceCompletedEventHandler(object sender, DeleteDataSourceCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3031")]
    public delegate void StartDownloadCompletedEventHandler(object sender, StartDownloadCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3031")]
    public delegate void FinishUploadCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3031")]
    public delegate void StartUploadCompletedEventHandler(object sender, StartUploadCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3031")]
    public delegate void UploadDataCompletedEventHandler(object sender, UploadDataCompletedEventArgs e);
}
#endregion

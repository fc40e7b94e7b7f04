using System.Runtime.Serialization;

namespace RalviRix.Interfaces
{
    /// <summary>
    /// Paging state sent with list results; only DataMember properties are serialized.
    /// </summary>
    [DataContract]
    public class PageModel
    {
        ///<summary>Gets the Total number of records in current query</summary>
        [DataMember]
        public int TotalRecords { get; set; }
        ///<summary>Gets the current Page number</summary>
        [DataMember]
        public int Page { get; set; }
        ///<summary>Gets the Page size</summary>
        [DataMember]
        public int PageSize { get; set; }
    }
}

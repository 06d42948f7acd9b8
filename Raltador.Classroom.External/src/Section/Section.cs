/*
 * Defines the section list reply: status text plus a list of records that pair pointId with
 * pointName.
 */
using System.Collections.Generic;

namespace Raltador.Classroom.External.Section
{
    public class Response
    {
        public string retMsg { get; set; }
        public string retCode { get; set; }
        public List<Section> result { get; set; }
    }

    public class Section
    {
        public string pointId { set; get; }
        public string pointName { get; set; }
    }
}

using System.Collections.Generic;
using System.Linq;
using Raltador.SOA.Bridge.Util;
using Xunit;

namespace Raltador.Classroom.Tests
{
    public class UtilTests
    {
        public class Row { public string Name { get; set; } public int Age { get; set; } }

        [Fact]
        public void JsonRoundTrip()
        {
            var back = JsonHelper.Deserialize<Row>(JsonHelper.Serialize(new Row { Name = "张三", Age = 12 }));
            Assert.Equal("张三", back.Name);
            Assert.Equal(12, back.Age);
        }

        [Fact]
        public void SortByFieldBothWays()
        {
            var list = new[] { "b", "c", "a" }.Select(n => new Row { Name = n }).ToList();
            ListSort.Sort(list, "Name", false);
            Assert.Equal("abc", string.Concat(list.Select(r => r.Name)));
            ListSort.Sort(list, "Name", true);
            Assert.Equal("cba", string.Concat(list.Select(r => r.Name)));
        }
    }
}

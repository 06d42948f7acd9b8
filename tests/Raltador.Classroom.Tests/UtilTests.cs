using System.Collections.Generic;
using System.Linq;
using Raltador.SOA.Bridge.Util;
using Raltador.SOA.Bridge.WebApi.Attributes;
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
            var list = new (string, int)[] { ("b", 10), (null, 9), ("c", 100), ("a", 20) }.Select(t => new Row { Name = t.Item1, Age = t.Item2 }).ToList();
            ListSort.Sort(list, "Name", false);
            Assert.Equal("abc", string.Concat(list.Select(r => r.Name)));
            Assert.Null(list[0].Name);
            ListSort.Sort(list, "Name", true);
            Assert.Equal("cba", string.Concat(list.Select(r => r.Name)));
            ListSort.Sort(list, "Age", false);
            Assert.Equal(new[] { 9, 10, 20, 100 }, list.Select(r => r.Age));

            var parameters = new[] { 2, 0, 1 }.Select(i => new WAParameterAttribute(i, "p" + i, "")).ToList();
            parameters.Sort();
            Assert.Equal(new[] { 0, 1, 2 }, parameters.Select(p => p.Index));
        }
    }
}

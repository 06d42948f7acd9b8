/*
 * Covers several utility classes. It round-trips an object through JsonHelper and has ListSort
 * order by a named property both ways, including a null value. It sorts WAParameterAttribute
 * objects by their index. It also runs DBHelper against the database named by DBConn in
 * config.xml. The database test needs an admin row in rbac_user and a db_setting table, and it
 * creates the `order` table if it is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Raltador.Classroom.DAL.Util;
using Raltador.Classroom.Model.Rbac;
using Raltador.DBHelpers.Attributes;
using Raltador.DBHelpers.Models;
using Raltador.DBHelpers.MySql;
using Raltador.SOA.Bridge.Util;
using Raltador.SOA.Bridge.WebApi.Attributes;
using Xunit;

namespace Raltador.Classroom.Tests
{
    public class UtilTests
    {
        public class Row { public string Name { get; set; } public int Age { get; set; } }

        /// <summary>A db_setting row whose Key property maps to the Name column.</summary>
        [TableInfo(Name = "db_setting")]
        public class NamedSetting { public int Id { get; set; } [FieldInfo(Name = "Name")] public string Key { get; set; } public string Result { get; set; } }

        /// <summary>A table named by a reserved word.</summary>
        [TableInfo(Name = "order")]
        public class Order { public int Id { get; set; } public string Name { get; set; } }

        [Fact]
        public void JsonRoundTrip()
        {
            // The Chinese text checks that non-ASCII characters survive the round trip.
            var back = JsonHelper.Deserialize<Row>(JsonHelper.Serialize(new Row { Name = "张三", Age = 12 }));
            Assert.Equal("张三", back.Name);
            Assert.Equal(12, back.Age);
        }

        [Fact]
        public void SortByFieldBothWays()
        {
            // Sorting by Name ascending yields null, a, b, c. string.Concat treats the null as
            // empty, which is why "abc" holds while list[0].Name is still null.
            var list = new (string, int)[] { ("b", 10), (null, 9), ("c", 100), ("a", 20) }.Select(t => new Row { Name = t.Item1, Age = t.Item2 }).ToList();
            ListSort.Sort(list, "Name", false);
            Assert.Equal("abc", string.Concat(list.Select(r => r.Name)));
            Assert.Null(list[0].Name);
            // Concat drops the null, so this checks only the order of the three names, not where
            // the null lands.
            ListSort.Sort(list, "Name", true);
            Assert.Equal("cba", string.Concat(list.Select(r => r.Name)));
            // Age compares as a number: 9, 10, 20, 100. A text comparison would give 10, 100, 20,
            // 9.
            ListSort.Sort(list, "Age", false);
            Assert.Equal(new[] { 9, 10, 20, 100 }, list.Select(r => r.Age));

            var parameters = new[] { 2, 0, 1 }.Select(i => new WAParameterAttribute(i, "p" + i, "")).ToList();
            // List.Sort orders the attributes through their own comparison, so indexes 2, 0, 1
            // become 0, 1, 2.
            parameters.Sort();
            Assert.Equal(new[] { 0, 1, 2 }, parameters.Select(p => p.Index));
        }

        /// <summary>
        /// The ORM's own paths: each helper keeps its own database, a hand-written query with
        /// Parameter objects maps by property name, a FieldInfo Name column is inserted, and a
        /// table named by a reserved word is updated.
        /// </summary>
        [Fact]
        public void OrmMapsPlainQueriesRenamedColumnsAndQuotedTables()
        {
            string conn = new XmlConfigUtil("config.xml").Read("DBConn");
            var dbh = new DBHelper(conn);
            // This helper points at port 1 and is never used. The connection test on dbh must
            // still pass after it, so building one helper must not change another's connection.
            new DBHelper("Server=127.0.0.1;Port=1;Database=none");
            Assert.True(dbh.TestConnectionState());

            // The query selects only Id and Code and binds @Code through a Parameter object. The
            // rows are mapped to User by matching column names to property names.
            var users = dbh.ExecuteAsEntityList<User>("SELECT Id, Code FROM rbac_user WHERE Code = @Code", new Parameter("@Code", "admin"));
            Assert.Equal("admin", users.Single().Code);

            string key = Guid.NewGuid().ToString("N");
            // Key carries FieldInfo Name, so the insert must write it to the Name column; the
            // scalar lookup by Name proves that.
            Assert.True(dbh.Insert(new NamedSetting { Key = key, Result = "1" }));
            Assert.Equal("1", dbh.ExecuteScalar("SELECT Result FROM db_setting WHERE Name = @Name", key));
            dbh.ExecuteNonQuery("DELETE FROM db_setting WHERE Name = @Name", key);

            // MySQL reserves order as a word, so the hand-written SQL backquotes it, and Update on
            // Order must quote the table name on its own.
            dbh.ExecuteNonQuery("CREATE TABLE IF NOT EXISTS `order` (Id INT AUTO_INCREMENT PRIMARY KEY, Name VARCHAR(64))");
            dbh.ExecuteNonQuery("INSERT INTO `order` (Name) VALUES (@Name)", key);
            // ExecuteScalar returns an object, so the id is converted before it is used as the
            // Order key.
            int id = Convert.ToInt32(dbh.ExecuteScalar("SELECT Id FROM `order` WHERE Name = @Name", key));
            Assert.True(dbh.Update(new Order { Id = id, Name = "renamed" }));
            Assert.Equal("renamed", dbh.ExecuteScalar("SELECT Name FROM `order` WHERE Id = @Id", id));
        }
    }
}

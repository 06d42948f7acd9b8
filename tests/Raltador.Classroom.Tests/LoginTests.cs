using Raltador.Classroom.DAL.Rbac;
using Xunit;

namespace Raltador.Classroom.Tests
{
    public class LoginTests
    {
        [Fact]
        public void SeededAdminLogsInWithRightPasswordOnly()
        {
            var ok = new UserDAL().Login("admin", "123456");
            Assert.True(ok.Result, ok.Message);
            Assert.Equal("admin", ok.User.Code);
            Assert.NotEmpty(ok.Permission);

            var wrong = new UserDAL().Login("admin", "654321");
            Assert.False(wrong.Result);
            Assert.Null(wrong.User);
        }
    }
}

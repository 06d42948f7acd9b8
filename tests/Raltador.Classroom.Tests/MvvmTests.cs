/*
 * Checks that MvvmCommand<int> converts what Execute receives: the string "3" becomes 3, an int
 * passes through, and an empty string gives 0, the default of int.
 */
using System.Windows.Input;
using Raltador.Mvvm.Command;
using Xunit;

namespace Raltador.Classroom.Tests
{
    public class MvvmTests
    {
        [Fact]
        public void TypedCommandTakesTheStringParameterXamlGives()
        {
            int page = 0;
            ICommand turnPage = new MvvmCommand<int>(p => page = p);
            turnPage.Execute("3");
            Assert.Equal(3, page);
            turnPage.Execute(5);
            Assert.Equal(5, page);
            turnPage.Execute("");
            Assert.Equal(0, page);
        }
    }
}

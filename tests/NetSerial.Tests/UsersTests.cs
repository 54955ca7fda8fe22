/*
 * Checks that Login returns false and leaves isLogged false for a wrong password, then returns
 * true and sets isLogged for the expected one.
 */
using NetSerial.Managers;
using Xunit;

namespace NetSerial.Tests
{
    public class UsersTests
    {
        [Fact]
        public void LoginRefusesAWrongPasswordThenTakesTheRightOne()
        {
            var users = new Users();

            Assert.False(users.Login("wrong"));
            Assert.False(users.isLogged);

            Assert.True(users.Login("PASSWORD_PLACEHOLDER"));
            Assert.True(users.isLogged);
        }
    }
}

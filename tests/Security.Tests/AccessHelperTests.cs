using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The rules that the migration steps rest on: the outcome names the files share, the account
    /// outcomes on the account store, settings lookup and generated passwords.
    /// </summary>
    public class AccessHelperTests
    {
        [Fact]
        public void OutcomeNamesPairAsTheRunnerReadsThem()
        {
            Assert.Equal(ResultStatus.Success, ResultStatus.OK_CMD_EXECUTED);
            Assert.Equal(ResultStatus.Error, ResultStatus.EXCEPTION);
            Assert.Equal(ResultStatus.NotFound, ResultStatus.NOT_FOUND);
            Assert.Equal(ResultStatus.Exists, ResultStatus.Found);
            Assert.Equal(ResultStatus.Exists, ResultStatus.ALREADY_EXISTS);
            Assert.Equal(ResultStatus.Created, ResultStatus.NEW_SITE_CREATED);
            Assert.Equal(ResultStatus.Skipped, ResultStatus.ERROR_DUPLICATED_SITE);
            Assert.Equal(ResultStatus.Invalid, ResultStatus.InvalidPath);
            Assert.Equal(ResultStatus.Invalid, ResultStatus.ERROR_PATH_SITE_NOT_FOUND);
            Assert.Equal(ResultStatus.Unchanged, ResultStatus.Pending);
            Assert.Equal(ResultStatus.Unchanged, ResultStatus.PENDING);
            Assert.Equal(ResultStatus.Warning, ResultStatus.NotChanged);
            Assert.Equal(ResultStatus.Warning, ResultStatus.UNEXPECTED_CATCH);
            Assert.Equal(ResultStatus.NotRun, ResultStatus.Unknown);
            Assert.Equal(ResultStatus.NotRun, ResultStatus.NOT_AVAILABLE);
            // Many names share one value, and this pins the distinct outcomes at 11. A new name
            // either joins an existing value or raises this count.
            Assert.Equal(11, Enum.GetValues(typeof(ResultStatus)).Cast<ResultStatus>().Distinct().Count());
            Assert.Equal(ResultStatus.WindowsServices, new Setting().Kind);
        }

        [Fact]
        public void AccountOutcomesOnTheAccountStore()
        {
            // The steps below run in order on one store: amy is created once, and staff exists
            // only after the first AddToGroup has failed.
            TestSupport.NewStandInDir(7, 5);
            Assert.Equal(ResultStatus.NotFound, AccessHelper.FindAccount("amy").Kind);
            Assert.Equal(ResultStatus.Created, AccessHelper.CreateUser("amy", "Am1pass", "test").Kind);
            // Account lookup ignores case.
            Assert.Equal(ResultStatus.Exists, AccessHelper.CheckUser("AMY").Kind);
            Setting again = AccessHelper.CreateAccount("amy", "x", "test");
            // Creating an account that already exists is an Error that carries the exception as
            // its Value, not Exists.
            Assert.Equal(ResultStatus.Error, again.Kind);
            Assert.IsAssignableFrom<Exception>(again.Value);

            Assert.Equal(ResultStatus.Success, AccessHelper.SetPassword("amy", "N3wpass").Kind);
            // A missing user gives NotFound here, while AddUserToGroup with a missing user gives
            // Error.
            Assert.Equal(ResultStatus.NotFound, AccessHelper.SetPassword("bob", "N3wpass").Kind);
            System.DirectoryServices.AccountManagement.UserPrincipal amy = System.DirectoryServices.AccountManagement.UserPrincipal.FindByIdentity(new System.DirectoryServices.AccountManagement.PrincipalContext(System.DirectoryServices.AccountManagement.ContextType.Machine), "amy");
            // Setting a password also marks it never to expire.
            Assert.True(amy.PasswordNeverExpires);

            Assert.Equal(ResultStatus.NotFound, AccessHelper.FindGroup("staff").Kind);
            Assert.Equal(ResultStatus.Error, AccessHelper.AddToGroup("staff", "amy").Kind);
            new DirectoryProvisioner().CreateGroup("staff");
            Assert.Equal(ResultStatus.Exists, AccessHelper.LookupAccount("staff").Kind);
            Assert.Equal(ResultStatus.Error, AccessHelper.AddUserToGroup("staff", "bob").Kind);
            Assert.Equal(ResultStatus.Success, AccessHelper.RunCommand("staff", "amy").Kind);
            // Adding a member the group already has is Skipped, not an error.
            Assert.Equal(ResultStatus.Skipped, AccessHelper.AddToGroup("staff", "amy").Kind);
        }

        [Fact]
        public void GetSettingTakesTheFirstTitleIgnoringCase()
        {
            List<ComponentInfo> items = new List<ComponentInfo>
            {
                new ComponentInfo { Title = "Port", Description = "21" },
                new ComponentInfo { Title = "PORT", Description = "990" }
            };
            Assert.Equal("21", AccessHelper.GetSetting("port", items));
            // A missing title gives an empty string, not null.
            Assert.Equal(string.Empty, AccessHelper.GetSetting("mode", items));
        }

        [Fact]
        public void PasswordsHaveTheirLengthAndAllThreeKinds()
        {
            string[] made = Enumerable.Range(0, 50).Select(i => AccessHelper.GeneratePassword(8)).ToArray();
            Assert.All(made, p =>
            {
                Assert.Equal(8, p.Length);
                Assert.Contains(p, char.IsUpper);
                Assert.Contains(p, char.IsLower);
                Assert.Contains(p, char.IsDigit);
                Assert.All(p, c => Assert.True(char.IsLetterOrDigit(c)));
            });
            Assert.Equal(made.Length, made.Distinct().Count());
            Assert.NotEqual(new Document().Token, new Document().Token);
        }

        [Fact]
        public void SystemFoldersAndBlankText()
        {
            Assert.True(AccessHelper.IsSystemDirectory("/"));
            Assert.False(AccessHelper.IsSystemDirectory(Path.Combine(Path.GetTempPath(), "site")));
            // A path with a null character gives false rather than throwing.
            Assert.False(AccessHelper.IsSystemDirectory("bad\0path"));
            Assert.True(AccessHelper.IsBlank(" \t"));
            Assert.True(AccessHelper.IsEmpty(null));
            Assert.False(AccessHelper.IsBlank("a"));
        }
    }
}

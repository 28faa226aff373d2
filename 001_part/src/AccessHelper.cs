using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Security.AccessControl;

#region Access helper

/// <summary>
/// Local accounts, groups and folder rights. Each account call opens its own machine context, as
/// DirectoryProvisioner.CreateUser does. Only GrantAccess throws; every other failure comes back
/// as Kind Error with the message in Key and the exception in Value.
/// </summary>
public static class AccessHelper
{
    #region Variables

    /// <summary>
    /// GeneratePassword draws from these three sets, and from three characters on it demands one of
    /// each.
    /// </summary>
    private const string Upper = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
    private const string Lower = "abcdefghijklmnopqrstuvwxyz";
    private const string Digits = "0123456789";

    // One source for the whole program, so tokens made in the same tick still differ.
    private static readonly Random random = new Random();

    #endregion

    #region Accounts

    /// <summary>
    /// Only user accounts count: a group of that name gives NotFound. The name goes back as Key
    /// either way.
    /// </summary>
    public static Setting FindAccount(string name)
    {
        try
        {
            using (PrincipalContext context = new PrincipalContext(ContextType.Machine))
            {
                return new Setting(UserPrincipal.FindByIdentity(context, name) != null ? ResultStatus.Exists : ResultStatus.NotFound, name);
            }
        }
        catch (Exception ex)
        {
            return Failed(ex);
        }
    }

    public static Setting CheckUser(string name)
    {
        return FindAccount(name);
    }

    public static Setting FindGroup(string name)
    {
        try
        {
            using (PrincipalContext context = new PrincipalContext(ContextType.Machine))
            {
                return new Setting(GroupPrincipal.FindByIdentity(context, name) != null ? ResultStatus.Exists : ResultStatus.NotFound, name);
            }
        }
        catch (Exception ex)
        {
            return Failed(ex);
        }
    }

    public static Setting CheckGroup(string name)
    {
        return FindGroup(name);
    }

    public static Setting LookupAccount(string name)
    {
        return FindGroup(name);
    }

    /// <summary>
    /// An enabled user whose password never expires.
    /// </summary>
    public static Setting CreateUser(string name, string password, string description)
    {
        try
        {
            using (PrincipalContext context = new PrincipalContext(ContextType.Machine))
            {
                UserPrincipal user = new UserPrincipal(context, name, password, true);
                user.PasswordNeverExpires = true;
                user.Description = description;
                // Save throws when the name is taken, so a second call for the same user gives
                // Error, not Created. A password the machine policy refuses also ends as Error.
                user.Save();
                return new Setting(ResultStatus.Created, name);
            }
        }
        catch (Exception ex)
        {
            return Failed(ex);
        }
    }

    public static Setting CreateAccount(string name, string password, string description)
    {
        return CreateUser(name, password, description);
    }

    public static Setting RunCommand(string name, string password, string description)
    {
        return CreateUser(name, password, description);
    }

    public static Setting SetPassword(string name, string password)
    {
        try
        {
            using (PrincipalContext context = new PrincipalContext(ContextType.Machine))
            {
                UserPrincipal user = UserPrincipal.FindByIdentity(context, name);
                if (user == null)
                {
                    return new Setting(ResultStatus.NotFound, name);
                }
                user.SetPassword(password);
                user.Save();
                return new Setting(ResultStatus.Success, name);
            }
        }
        catch (Exception ex)
        {
            return Failed(ex);
        }
    }

    /// <summary>
    /// Skipped when the member is in the group already; Error when either is missing.
    /// </summary>
    public static Setting AddToGroup(string group, string member)
    {
        try
        {
            using (PrincipalContext context = new PrincipalContext(ContextType.Machine))
            {
                GroupPrincipal found = GroupPrincipal.FindByIdentity(context, group);
                UserPrincipal user = UserPrincipal.FindByIdentity(context, member);
                if (found == null || user == null)
                {
                    // When both are missing, only the group is named.
                    return new Setting(ResultStatus.Error, "No such " + (found == null ? "group: " + group : "user: " + member));
                }
                // Members.Add throws when the member is already present, so this check turns a
                // repeat into Skipped instead of Error.
                if (found.Members.Contains(user))
                {
                    return new Setting(ResultStatus.Skipped, member);
                }
                found.Members.Add(user);
                found.Save();
                return new Setting(ResultStatus.Success, member);
            }
        }
        catch (Exception ex)
        {
            return Failed(ex);
        }
    }

    public static Setting AddUserToGroup(string group, string member)
    {
        return AddToGroup(group, member);
    }

    public static Setting RunCommand(string group, string member)
    {
        return AddToGroup(group, member);
    }

    /// <summary>
    /// The message goes in Key and the exception in Value, so the log keeps the stack.
    /// </summary>
    private static Setting Failed(Exception ex)
    {
        return new Setting(ResultStatus.Error, ex.Message, ex);
    }

    #endregion

    #region Folders

    /// <summary>
    /// Adds an Allow rule for the account on the folder; rights 0 means Modify. Throws on failure.
    /// </summary>
    public static void GrantAccess(string path, string account, bool inherit, FileSystemRights rights)
    {
        // Zero counts as unset, so a caller cannot add an Allow rule with no rights.
        if (rights == 0)
        {
            rights = FileSystemRights.Modify;
        }
        // With inherit the rule reaches subfolders and files; without it, only the folder itself.
        InheritanceFlags flags = inherit ? InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit : InheritanceFlags.None;
        // Read, add, write back. Rules already on the folder stay, and an equal rule for the
        // account merges into this one. A missing folder or an unknown account throws before
        // anything is written.
        DirectorySecurity security = Directory.GetAccessControl(path);
        security.AddAccessRule(new FileSystemAccessRule(account, rights, flags, PropagationFlags.None, AccessControlType.Allow));
        Directory.SetAccessControl(path, security);
    }

    /// <summary>
    /// True for a drive or file-system root and for the system folders; never throws.
    /// </summary>
    public static bool IsSystemDirectory(string path)
    {
        try
        {
            // Trailing separators are trimmed so "C:\" and "C:" compare equal to the root "C:",
            // and "C:\Windows\" matches "C:\Windows".
            string full = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string root = Path.GetPathRoot(Path.GetFullPath(path)).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            if (full.Equals(root, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            // Only the exact folders match: "C:\Windows\Temp" gives false.
            foreach (Environment.SpecialFolder folder in new Environment.SpecialFolder[] { Environment.SpecialFolder.Windows, Environment.SpecialFolder.System, Environment.SpecialFolder.ProgramFiles, Environment.SpecialFolder.ProgramFilesX86 })
            {
                string system = Environment.GetFolderPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                // GetFolderPath gives empty text for a folder this system lacks. The length check
                // keeps that from matching.
                if (system.Length > 0 && full.Equals(system, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
        }
        catch (Exception)
        {
        }
        // A path that cannot be resolved (null, bad characters) gives false.
        return false;
    }

    #endregion

    #region Text

    /// <summary>
    /// The Description of the first item whose Title is the name (case ignored), else empty.
    /// </summary>
    public static string GetSetting(string name, List<ComponentInfo> items)
    {
        // Every Title must be non-null, or the search throws.
        ComponentInfo found = items.Find(item => item.Title.Equals(name, StringComparison.OrdinalIgnoreCase));
        return found == null || found.Description == null ? string.Empty : found.Description;
    }

    /// <summary>
    /// Random letters and digits; from three characters on it holds an upper-case letter, a
    /// lower-case letter and a digit.
    /// </summary>
    public static string GeneratePassword(int length)
    {
        // Random is not thread-safe, so concurrent calls must not draw at once.
        lock (random)
        {
            string all = Upper + Lower + Digits;
            // Redraws until all three sets appear. For length 8 about 73% of draws pass. For
            // length 3 only about 17% pass, some six tries on average.
            while (true)
            {
                char[] text = new char[length];
                for (int i = 0; i < length; i++)
                {
                    text[i] = all[random.Next(all.Length)];
                }
                string result = new string(text);
                // Below three characters the first draw is returned, and length 0 gives empty
                // text. A negative length throws when the array is made.
                if (length < 3 || (result.IndexOfAny(Upper.ToCharArray()) >= 0 && result.IndexOfAny(Lower.ToCharArray()) >= 0 && result.IndexOfAny(Digits.ToCharArray()) >= 0))
                {
                    return result;
                }
            }
        }
    }

    public static string CreateRandomString(int length)
    {
        return GeneratePassword(length);
    }

    public static string GetRandomString(int length)
    {
        return GeneratePassword(length);
    }

    public static bool IsBlank(string text)
    {
        // Null, empty and whitespace-only text are all blank.
        return string.IsNullOrWhiteSpace(text);
    }

    public static bool IsEmpty(string text)
    {
        return IsBlank(text);
    }

    #endregion
}

#endregion

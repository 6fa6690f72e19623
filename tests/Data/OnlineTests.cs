/*
 * Tests OnlineUserDAO against the database: finding a login by user name and stored password text
 * together with its tenant, checking whether a user name is taken, and reading a login's web menus
 * in code order. Each test connects, saves its own uniquely named rows and clears the shared
 * session before reading, so results come from the database.
 */
using Data.DAO;
using Data.DAO.Online;
using Data.VO.Accounts;
using Data.VO.Online;

namespace Tests.Data;

public class OnlineTests
{
    /// <summary>
    /// The prefix followed by the first 8 hex digits of a new Guid.
    /// </summary>
    private static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N")[..8];

    [Fact]
    public async Task A_tenant_login_is_found_by_user_name_and_encrypted_password_with_its_tenant()
    {
        TestDatabase.Connect();
        var dao = new OnlineUserDAO();
        var tenant = new CustomerSupplierVO { LocalName = Unique("Tenant "), Kind = CustomerSupplierVO.Kinds.Customer };
        await dao.PersistAsync(tenant);
        var user = new OnlineUserVO { UserName = Unique("web"), PasswordEncrypt = "enc", UserKind = OnlineUserVO.OnlineUserKind.Tenant, Tenant = tenant };
        await dao.PersistAsync(user);
        // Clearing the shared session makes the lookup below read from the database rather than
        // from objects already held.
        RepositoryBase.SessionClear();

        var read = await dao.GetOnlineUserBy(user.UserName, "enc");
        RepositoryBase.SessionClear();
        Assert.Equal(user.Id, read.Id);
        // The login's Model carries the tenant as a CustomerSupplierVO.
        Assert.Equal(tenant.LocalName, ((CustomerSupplierVO)read.Model).LocalName);
        // The right user name with a different password text finds nothing.
        Assert.Null(await dao.GetOnlineUserBy(user.UserName, "other"));
    }

    [Fact]
    public async Task A_user_name_counts_as_taken_only_when_another_login_holds_it()
    {
        TestDatabase.Connect();
        var dao = new OnlineUserDAO();
        var user = new OnlineUserVO { UserName = Unique("web"), PasswordEncrypt = "enc", UserKind = OnlineUserVO.OnlineUserKind.Management };
        await dao.PersistAsync(user);

        // The login's own id is excluded, so its own name does not count as taken.
        Assert.False(await dao.IsUserNameIsExist(user.UserName, user.Id));
        // With Guid.Empty as the excluded id, the saved login holds the name.
        Assert.True(await dao.IsUserNameIsExist(user.UserName, Guid.Empty));
        // A name nobody holds is free.
        Assert.False(await dao.IsUserNameIsExist(Unique("free"), Guid.Empty));
    }

    [Fact]
    public async Task The_web_menus_given_to_a_login_are_read_back_in_code_order()
    {
        TestDatabase.Connect();
        var dao = new OnlineUserDAO();
        var user = new OnlineUserVO { UserName = Unique("web"), PasswordEncrypt = "enc", UserKind = OnlineUserVO.OnlineUserKind.Employee };
        var code = Unique("M");
        var parent = new WebMenuVO { Code = code, LocalName = "Parent" };
        var second = new WebMenuVO { Code = code + "2", LocalName = "Second", Parent = parent };
        var first = new WebMenuVO { Code = code + "1", LocalName = "First", Parent = parent };
        // The second menu is linked before the first, so the order read back must come from the
        // codes, where code1 sorts before code2.
        user.OnlineUserWebMenuList.Add(new OnlineUserWebMenuVO { OnlineUser = user, WebMenu = second, IsShow = true });
        user.OnlineUserWebMenuList.Add(new OnlineUserWebMenuVO { OnlineUser = user, WebMenu = first, IsShow = true });
        // The parent is saved before its children, and all menus before the user that links them.
        foreach (var menu in new[] { parent, second, first })
            await dao.PersistAsync(menu);
        await dao.PersistAsync(user);
        RepositoryBase.SessionClear();

        var menus = await dao.GetUserWebMenus(user.Id);
        Assert.Equal(new[] { first.Code, second.Code }, menus.Select(m => m.WebMenu.Code));
        // Each menu read back still carries its parent.
        Assert.All(menus, m => Assert.Equal(parent.Code, m.WebMenu.Parent.Code));
    }
}

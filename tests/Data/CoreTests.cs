/*
 * Saves a new admin user with a unique name through UserDAO and clears the session. It then checks
 * that the name-and-password lookup finds the user, gives null for a wrong password, and reads
 * back a skin name saved by id.
 */
using Data;
using Data.DAO;

namespace Tests.Data;

[Collection("Database")]
public class CoreTests
{
    [Fact]
    public async Task A_user_saved_through_its_DAO_reads_back_by_name_and_password()
    {
        TestDatabase.Connect();
        var dao = new UserDAO();
        var user = await dao.GetNewUser();
        user.LocalName = user.EnglishName = "Tester " + Guid.NewGuid().ToString("N")[..8];
        user.UserName = user.EnglishName;
        user.PasswordEncrypt = "secret";
        user.UserType = UserVO.UserTypes.Admin;

        await dao.PersistAsync(user);
        RepositoryBase.SessionClear();

        var read = await dao.GetUserBy(user.UserName, "secret");
        Assert.Equal(user.Id, read.Id);
        Assert.Null(await dao.GetUserBy(user.UserName, "wrong"));

        // Saving the user's skin name leaves the session with the user it has loaded.
        await dao.PersistUserSkinName(read.Id, "Dark");
        Assert.True(RepositoryBase.Session.Contains(read));
        // Cleared so the last lookup loads the user anew and sees the stored skin name.
        RepositoryBase.SessionClear();
        Assert.Equal("Dark", (await dao.GetUserBy(user.UserName, "secret")).SkinName);
    }
}

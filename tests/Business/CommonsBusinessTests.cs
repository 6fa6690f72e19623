using Business;
using Business.Commons;
using Data.DAO.Commons;
using Data.Search;
using Data.VO.Commons;
using static Tests.Business.BusinessSession;

namespace Tests.Business;

[Collection("Database")]
public class CommonsBusinessTests
{
    [Fact]
    public async Task The_server_select_lookups_find_records_by_their_text()
    {
        var user = await NewUser();
        LogIn(user);
        var nationality = new NationalityVO { Code = Unique("N"), LocalName = Unique("Nationality "), EnglishName = Unique("Nationality ") };
        await new NationalityBE().Persist(nationality);
        var patient = new PatientVO { Code = Unique("PT"), LocalName = Unique("Patient "), EnglishName = Unique("Patient ") };
        await new MessageDAO().PersistAsync(patient);
        var be = new ServerSelectBE();

        var nationalities = await be.Search<NationalityVO>(SearchKinds.Nationality, nationality.LocalName);
        // The nationality lookup offers an empty entry first, so a record can be left without one.
        Assert.Equal(new Guid?[] { Guid.Empty, nationality.Id }, nationalities.Select(o => (Guid?)o.Id));
        Assert.Equal(new[] { patient.Id }, (await be.Search<PatientVO>(SearchKinds.Patient, patient.Code)).Select(o => o.Id));
        var users = (await be.SearchBy(new ServerSelectSH { Kind = SearchKinds.Users, SearchText = user.UserName })).Cast<global::Data.UserVO>();
        Assert.Equal(new[] { user.Id }, users.Select(o => o.Id));
        Assert.Empty(await be.Search<PatientVO>(SearchKinds.Patient, Unique("nobody ")));
    }

    [Fact]
    public async Task A_second_nationality_of_the_same_name_is_refused_with_the_catalogue_message()
    {
        LogIn(await NewUser());
        var name = Unique("Nationality ");
        await new NationalityBE().Persist(new NationalityVO { Code = Unique("N"), LocalName = name });

        var error = await Assert.ThrowsAsync<BEException>(() => new NationalityBE().Persist(new NationalityVO { Code = Unique("N"), LocalName = name }));
        Assert.Equal("this Name is exist, please type another one", error.DetailMessage);
    }
}

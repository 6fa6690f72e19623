/*
 * Sends an employee through add, get, edit, list and delete over the REST API, under a department
 * that is saved directly as an HRDictionaryVO entry of kind Department. A second test checks that
 * an employee sent without a department is refused with a reason containing "required".
 */
using Data.VO.HR;
using static Tests.Api.ApiHost;

namespace Tests.Api;

[Collection("Database")]
public class EmployeeApiTests
{
    [Fact]
    public async Task An_employee_is_added_to_a_department_read_edited_listed_and_deleted()
    {
        // Random.Next leaves out its upper bound, so the department's Number falls in [1,000,000,
        // int.MaxValue).
        var department = new HRDictionaryVO { Code = Unique("D"), Number = Random.Shared.Next(1_000_000, int.MaxValue), LocalName = Unique("Sales "), EntityKind = HRDictionaryVO.EntityKinds.Department };
        await Persist(department);
        var code = Unique("E");

        // Post sends an empty JSON object when no body is given.
        var (status, body) = await Post("Employee/New");
        Assert.True(status == 200, body.ToString());
        (status, body) = await Post("Employee/Add", new { Code = code, LocalName = "Worker " + code, EnglishName = "Worker " + code, DepartmentCode = department.Code, DateOfBirth = new DateTime(1990, 5, 1), JoiningDate = new DateTime(2020, 1, 1) });
        Assert.True(status == 200, body.ToString());

        (status, body) = await Post("Employee/Get", new { Code = code });
        Assert.True(status == 200, body.ToString());
        // The department comes back as a nested object, and the test compares its code.
        Assert.Equal(department.Code, body.GetProperty("department").GetProperty("code").GetString());
        (status, body) = await Post("Employee/Edit", new { Code = code, LocalName = "Edited " + code, EnglishName = "Edited " + code, DepartmentCode = department.Code, DateOfBirth = new DateTime(1990, 5, 1), JoiningDate = new DateTime(2020, 1, 1) });
        Assert.True(status == 200, body.ToString());
        (status, body) = await Post("Employee/List", new { Text = code });
        Assert.True(status == 200, body.ToString());
        var listed = Assert.Single(body.GetProperty("list").EnumerateArray());
        Assert.Equal("Edited " + code, listed.GetProperty("localName").GetString());

        (status, body) = await Post("Employee/Delete", new { Code = code });
        Assert.True(status == 200, body.ToString());
        Assert.Equal(500, (await Post("Employee/Get", new { Code = code })).Status);
    }

    [Fact]
    public async Task An_employee_without_a_department_is_refused()
    {
        var (status, body) = await Post("Employee/Add", new { Code = Unique("E"), LocalName = "Worker" });
        // There is no DepartmentCode and no dates, and the API answers 500 with a reason
        // containing "required".
        Assert.Equal(500, status);
        Assert.Contains("required", body.GetProperty("reason").GetString());
    }
}

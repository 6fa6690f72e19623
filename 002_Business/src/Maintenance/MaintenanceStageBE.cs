/*
 * Business rules for maintenance stages, built on the data access object. A new stage gets the
 * next number, and that number as its code, and every save passes validation first.
 * GetMaintenanceJobDefault creates and saves a default stage when none is found, then reads it
 * back, and can still return null if that read finds nothing.
 */
using Data.DAO.Maintenance;
using Data.VO.Maintenance;

namespace Business.Maintenance;

public class MaintenanceStageBE
{
    readonly MaintenanceStageDAO _dao = new();
    public async Task<String> DeleteBy(MaintenanceStageVO maintenanceStage)
    {
        return await _dao.DeleteAsync(maintenanceStage);
    }
    public async Task<String> Persist(MaintenanceStageVO Stage)
    {
        await validate(Stage);
        return await _dao.MergeAsync(Stage);
    }
    /// <summary>
    /// Runs before every merge. After the empty local name check, duplicates are checked by name,
    /// code and number in that order, and the first failing check throws.
    /// </summary>
    async Task validate(MaintenanceStageVO Stage)
    {
        if (string.IsNullOrEmpty(Stage.LocalName))
            throw new BEException(Stage.Name, BEException.MessageNumber.NameIsExist);

        if (await _dao.IsExistName(Stage))
            throw new BEException(Stage.Name, BEException.MessageNumber.NameIsExist);

        if (await _dao.isCodeExist(Stage))
            throw new BEException(Stage.Code, BEException.MessageNumber.CodeExist);

        if (await _dao.isNumberExist(Stage))
            throw new BEException(Stage.Number.ToString(), BEException.MessageNumber.CodeExist);

    }
    public async Task<MaintenanceStageVO> GetNew()
    {
        MaintenanceStageVO maintenanceStage = new();
        // With a last number of 7, the new stage gets Number 8 and Code "8".
        maintenanceStage.Number = (await _dao.GetLastNumber()) + 1;
        maintenanceStage.Code = maintenanceStage.Number.ToString();
        return maintenanceStage;
    }
    public async Task<string> CreateDefaultProperty()
    {
        var maintenanceStage = await GetNew();
        maintenanceStage.LocalName = "مرحلة الصيانة";
        maintenanceStage.EnglishName = "Maintenance Stage";
        return await Persist(maintenanceStage);
    }
    public async Task<MaintenanceStageVO?> GetMaintenanceJobDefault()
    {
        var maintenanceStage = await _dao.GetMaintenanceStageDefault();
        if (maintenanceStage == null)
        {
            await CreateDefaultProperty();
            maintenanceStage = await _dao.GetMaintenanceStageDefault();
        }
        return maintenanceStage;
    }
}

namespace WebCommon.Services.Page;

/// <summary>The service that applies the current user's permissions to a page's tool strips.</summary>
public interface IPermissionService { }

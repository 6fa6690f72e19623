/*
 * Maps item operations onto ItemManager through anonymous POST endpoints: new, add, get, edit,
 * delete and a paged list. Each handler creates a fresh ItemManager, forwards the bound request
 * unchanged and returns whatever the manager produces. Unlike the invoice and order endpoints, no
 * kind or type is set from the route, so each request body reaches the manager exactly as bound.
 */
using System.Net.Mime;
using DTO.Management.Store;
using DTO.Models;
using DTO.Models.Store;
using FastEndpoints;
using Microsoft.AspNetCore.Mvc;

namespace BrilliantAPI.Endpoints.Store;

[ApiController]
public class ItemEP
{
}

[ApiController]
public class ItemNewEP: Endpoint<ItemNew, ItemDTO>
{
    public override void Configure()
    {
        Verbs(Http.POST);
        Routes("Item/New");
        AllowAnonymous();
    }
 
    /// <summary>
    /// Only ItemAddEP calls AddNewItem; this route calls GetNewItem and returns an ItemDTO rather
    /// than a ResponseDTO.
    /// </summary>
    public override async Task<ItemDTO> ExecuteAsync(ItemNew req, CancellationToken ct)
    {
        var mg = new ItemManager();
        return await mg.GetNewItem(req);
    }
}

[ApiController]
public class ItemAddEP: Endpoint<ItemAdd, ResponseDTO>
{
    public override void Configure()
    {
        Verbs(Http.POST);
        Routes("Item/Add");
        AllowAnonymous();

    }

    public override async Task<ResponseDTO> ExecuteAsync(ItemAdd req, CancellationToken ct)
    {
        var mg = new ItemManager();
        return await mg.AddNewItem(req);
    }
}

[ApiController]
public class ItemGetEP: Endpoint<ItemGet, ItemDTO>
{
    public override void Configure()
    {
        Verbs(Http.POST);
        Routes("Item/Get");
        AllowAnonymous();
    }
    public override async Task<ItemDTO> ExecuteAsync(ItemGet req, CancellationToken ct)
    {
        var mg = new ItemManager();
        return await mg.GetItemBy(req);
    }
}

[ApiController]
public class ItemEditEP: Endpoint<ItemEdit, ResponseDTO>
{
    public override void Configure()
    {
        Verbs(Http.POST);
        Routes("Item/Edit");
        AllowAnonymous();
    }

    public override async Task<ResponseDTO> ExecuteAsync(ItemEdit req, CancellationToken ct)
    {
        var mg = new ItemManager();
        return await mg.EditItemBy(req);
    }
}

[ApiController]
public class ItemDeleteEP: Endpoint<ItemGet, ResponseDTO>
{
    public override void Configure()
    {
        Verbs(Http.POST);
        Routes("Item/Delete");
        AllowAnonymous();
    }

    /// <summary>
    /// Delete binds the same ItemGet type as ItemGetEP, so the body that fetches an item also
    /// identifies the item to remove.
    /// </summary>
    public override async Task<ResponseDTO> ExecuteAsync(ItemGet req, CancellationToken ct)
    {
        var mg = new ItemManager();
        return await mg.DeleteItemBy(req);
    }
}

[ApiController]
public class ItemListEP: Endpoint<ItemSearch, PagedResultDTO>
{
    public override void Configure()
    {
        Verbs(Http.POST);
        Routes("Item/List");
        AllowAnonymous();
    }

    public override async Task<PagedResultDTO> ExecuteAsync(ItemSearch req, CancellationToken ct)
    {
        var mg = new ItemManager();
        // The search body goes to GetItemListBy as is, and the manager returns the paged result.
        return await mg.GetItemListBy(req);
    }
}

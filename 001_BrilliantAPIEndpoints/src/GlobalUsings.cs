// The DTO bases (PagedResultDTO, GetBase, SearchBase...) are declared in Data, and the endpoints read
// their route segments through BrilliantAPI.Endpoints.Base.
global using Data.DTO;
global using BrilliantAPI.Endpoints.Base;

// The DTO bases (BaseDTO, DTOBaseWithName, GetBase, PagedResultDTO, SearchPagedBase...) are declared in Data.
global using Data.DTO;

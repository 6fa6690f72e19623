using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;


namespace WebRealEstate.Components
{
    public partial class AuthorizedRouteView :ComponentBase
    {
            
    }

    public partial class _Imports
    {

    }

}

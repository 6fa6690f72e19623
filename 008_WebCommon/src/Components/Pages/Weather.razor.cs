/*
 * Shows a weather forecast grid at /weather. OnInitializedAsync asks the injected
 * WeatherForecastService for forecasts starting from the server's local date. Until that call
 * finishes, forecasts is null and BuildRenderTree shows a loading line. StreamRendering lets that
 * first render reach the browser before the await completes, and the grid replaces the loading
 * line when data arrives.
 */
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using WebCommon.Services;

namespace WebCommon.Components.Pages;

[StreamRendering(true)]
[Route("/weather")]
[Weather.ServerRenderMode]
public class Weather : ComponentBase
{
    [Inject]
    private WeatherForecastService ForecastService { get; set; }

    /// <summary>
    /// Null means the data has not arrived yet. An empty array would render an empty grid rather
    /// than the loading text.
    /// </summary>
    private WeatherForecast[]? forecasts;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "WebCommon - Weather")));
        builder.CloseComponent();
        builder.AddMarkupContent(4, "<h1>Weather</h1>");

        if (forecasts == null)
        {
            builder.AddMarkupContent(5, "<p><em>Loading...</em></p>");
            // Returning here keeps the grid from being built with null data.
            return;
        }

        builder.OpenComponent<DxGrid>(6);
        // The grid builds its rows from this array.
        builder.AddComponentParameter(7, "Data", forecasts);
        builder.AddComponentParameter(8, "CssClass", "mw-1100");
        builder.AddAttribute(9, "Columns", (RenderFragment)(columns =>
        {
            columns.OpenComponent<DxGridDataColumn>(10);
            columns.AddComponentParameter(11, "Caption", "Date");
            // FieldName values are property names on WeatherForecast that the grid binds by name,
            // so they must match those properties exactly.
            columns.AddComponentParameter(12, "FieldName", "Date");
            columns.CloseComponent();

            columns.OpenComponent<DxGridDataColumn>(14);
            columns.AddComponentParameter(15, "Caption", "Temperature (C)");
            columns.AddComponentParameter(16, "FieldName", "TemperatureC");
            columns.CloseComponent();

            columns.OpenComponent<DxGridDataColumn>(18);
            columns.AddComponentParameter(19, "Caption", "Temperature (F)");
            columns.AddComponentParameter(20, "FieldName", "TemperatureF");
            columns.CloseComponent();

            columns.OpenComponent<DxGridDataColumn>(22);
            columns.AddComponentParameter(23, "Caption", "Summary");
            columns.AddComponentParameter(24, "FieldName", "Summary");
            columns.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // DateOnly.FromDateTime drops the time of day and keeps the server's local calendar date
        // as the starting day.
        forecasts = await ForecastService.GetForecastAsync(DateOnly.FromDateTime(DateTime.Now));
    }

    private sealed class ServerRenderModeAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => RenderMode.InteractiveServer;
    }
}

namespace WebCommon.Services;

public record WeatherForecast(DateOnly Date, int TemperatureC, string Summary)
{
    public int TemperatureF => 32 + (int)(TemperatureC / 0.5556);
}

/// <summary>The sample weather page's forecast: five days from the start date, drawn at random.</summary>
public class WeatherForecastService
{
    static readonly string[] Summaries = ["Freezing", "Cool", "Mild", "Warm", "Hot", "Scorching"];

    public Task<WeatherForecast[]> GetForecastAsync(DateOnly startDate) =>
        Task.FromResult(Enumerable.Range(1, 5).Select(i => new WeatherForecast(startDate.AddDays(i),
            Random.Shared.Next(-20, 55), Summaries[Random.Shared.Next(Summaries.Length)])).ToArray());
}

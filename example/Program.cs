using WELDEREX.Tool.Redis.Abstractions;
using WELDEREX.Tool.Redis.Extensions;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddRedisClient(options => builder.Configuration.GetSection("Redis").Bind(options));

var app = builder.Build();
// Stops the start with the connection error when the server cannot be reached.
app.ConnectToRedis();

app.MapPost("/queue/{key}", (string key, string value, IRedisClient client) => client.QueuePush(key, value));
app.MapGet("/queue/{key}", async (string key, IRedisClient client) =>
    await client.QueuePop(key) is { } value ? Results.Text(value) : Results.NotFound());

app.Run();

/*
 * Exercises the client end to end against a live Redis server: the builder options, the
 * ConnectToRedis start-up hook, the stack and queue helpers and the typed get/set helpers. xUnit
 * creates a new class instance for each test, so every test gets its own random _key and cannot
 * see another test's data.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using StackExchange.Redis;
using System.Reflection;
using WELDEREX.Tool.Redis.Abstractions;
using WELDEREX.Tool.Redis.Extendions.Builders;
using WELDEREX.Tool.Redis.Extensions;
using Xunit;

namespace WELDEREX.Tool.Redis.Tests;

/// <summary>
/// Runs against the Redis server on 127.0.0.1:6379 that .ci/run starts; each test uses keys of its own.
/// </summary>
public class RedisClientTests
{
    /// <summary>
    /// The N format writes the Guid as digits without dashes, and suffixes such as ":int" derive
    /// further keys from it.
    /// </summary>
    private readonly string _key = $"test:{Guid.NewGuid():N}";

    /// <summary>
    /// Builds a client with the builder's defaults and awaits Init, since no command may run before
    /// it.
    /// </summary>
    private static async Task<IRedisClient> Connect()
    {
        var client = new RedisClientBuilder().Build();
        await client.Init();
        return client;
    }

    [Fact]
    public async Task Builder_BuildsClientThatConnectsAndStores()
    {
        var client = await Connect();

        Assert.True(await client.Set(_key, "value", null));
        Assert.Equal("value", await client.Get(_key));
        Assert.True(await client.Del(_key));
    }

    [Fact]
    public async Task Builder_InitThrowsWhenNothingListens()
    {
        // Nothing is expected to listen on port 1, so the connect inside Init must fail with
        // RedisConnectionException.
        var client = new RedisClientBuilder().WithIPAndPort("127.0.0.1", 1).WithConnectRetry(1).Build();

        await Assert.ThrowsAsync<RedisConnectionException>(client.Init);
    }

    [Fact]
    public void Builder_KeepsReconnectTime()
    {
        var client = new RedisClientBuilder().WithReconnectTime(3000).Build();

        // RedisClient exposes its options only through the private _configuration field, so the
        // test reads them by reflection.
        var field = typeof(RedisClient).GetField("_configuration", BindingFlags.NonPublic | BindingFlags.Instance)!;
        var policy = ((ConfigurationOptions)field.GetValue(client)!).ReconnectRetryPolicy;
        // ShouldRetry takes the retry count and the milliseconds since the last retry; refusing
        // 2999 and allowing 3000 pins the reconnect wait at exactly 3000 ms.
        Assert.False(policy.ShouldRetry(0, 2999));
        Assert.True(policy.ShouldRetry(0, 3000));
    }

    [Fact]
    public async Task ConnectToRedis_ConnectsTheOneRegisteredClient()
    {
        var provider = new ServiceCollection().AddRedisClient(o => o.EndPoint = "127.0.0.1:6379").BuildServiceProvider();

        new ApplicationBuilder(provider).ConnectToRedis();

        var client = provider.GetRequiredService<IRedisClient>();
        // Two resolutions giving the same instance show a single registered client, so the one
        // ConnectToRedis connected is the one used here.
        Assert.Same(client, provider.GetRequiredService<IRedisClient>());
        Assert.True(await client.Set(_key, "value", null));
        Assert.Equal("value", await client.Get(_key));
        await client.Del(_key);
    }

    [Fact]
    public void ConnectToRedis_DoesNothingWithoutClient()
    {
        var app = new ApplicationBuilder(new ServiceCollection().BuildServiceProvider());

        // With no IRedisClient registered, the hook returns the same builder instead of throwing.
        Assert.Same(app, app.ConnectToRedis());
    }

    [Fact]
    public void ConnectToRedis_ThrowsWhenServerUnreachable()
    {
        var provider = new ServiceCollection().AddRedisClient(o => o.EndPoint = "127.0.0.1:1").BuildServiceProvider();

        // The connect error is expected wrapped in AggregateException, which is the wrapper a
        // blocking wait on a Task throws.
        var error = Assert.Throws<AggregateException>(() => new ApplicationBuilder(provider).ConnectToRedis());
        Assert.IsType<RedisConnectionException>(error.InnerException);
    }

    [Fact]
    public async Task Stack_PopsLastInFirstOut()
    {
        var client = await Connect();

        Assert.Equal(1, await client.StackPush(_key, "a"));
        Assert.Equal(2, await client.StackPush(_key, "b"));
        Assert.Equal(2, await client.StackLen(_key));
        Assert.Equal("b", await client.StackPop(_key));
        // Clear returns true because "a" is still in the list.
        Assert.True(await client.StackClear(_key));
        Assert.Equal(0, await client.StackLen(_key));
        Assert.Null(await client.StackPop(_key));
    }

    [Fact]
    public async Task Queue_PopsFirstInFirstOut()
    {
        var client = await Connect();

        Assert.Equal(3, await client.QueuePush(_key, "a", "b", "c"));
        Assert.Equal("a", await client.QueuePop(_key));
        Assert.Equal(2, await client.QueueLen(_key));
        // Asking for 5 items with only 2 left returns just those two.
        Assert.Equal(new[] { "b", "c" }, await client.QueuePop(_key, 5));
        // Redis deletes a list once its last item is popped, so both pops on the removed key give
        // null.
        Assert.Null(await client.QueuePop(_key, 2));
        Assert.Null(await client.QueuePop(_key));
        // Pushes one value so that Clear has a key to delete and returns true.
        await client.QueuePush(_key, "d");
        Assert.True(await client.QueueClear(_key));
        Assert.Equal(0, await client.QueueLen(_key));
    }

    [Fact]
    public async Task TypedValues_RoundTrip()
    {
        var client = await Connect();
        // The 678 milliseconds let the expected value below show that the round trip keeps whole
        // seconds only.
        var dateTime = new DateTime(2024, 1, 2, 3, 4, 5, 678);

        await client.SetInt(_key + ":int", -42);
        await client.SetDecimal(_key + ":decimal", 1.5m);
        await client.SetBool(_key + ":bool", true);
        await client.SetDateTime(_key + ":date", dateTime);

        Assert.Equal(-42, await client.GetInt(_key + ":int"));
        Assert.Equal(1.5m, await client.GetDecimal(_key + ":decimal"));
        Assert.True(await client.GetBool(_key + ":bool"));
        Assert.Equal(dateTime.AddMilliseconds(-678), await client.GetDateTime(_key + ":date"));
    }

    [Fact]
    public async Task TypedValues_ReadNullWhenUnparsedMissingOrExpired()
    {
        var client = await Connect();

        await client.Set(_key, "not a number", null);
        // Text that cannot be parsed as a number reads back as null rather than throwing.
        Assert.Null(await client.GetInt(_key));
        Assert.Null(await client.GetDateTime(_key + ":missing"));

        // With a 100 ms expiry the value is readable at once, and the 300 ms delay leaves margin
        // for Redis to expire it.
        await client.SetLong(_key + ":expiring", 7, TimeSpan.FromMilliseconds(100));
        Assert.Equal(7, await client.GetLong(_key + ":expiring"));
        await Task.Delay(300);
        Assert.Null(await client.GetLong(_key + ":expiring"));
    }
}

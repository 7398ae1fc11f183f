/*
 * Maps each IRedisClient call directly onto the matching async IDatabase method of
 * StackExchange.Redis and awaits it. Init opens a connection multiplexer from the stored options
 * and keeps only the database object it hands out, which every other member then uses. RedisValue
 * results become strings, or null for a missing value, through the library's conversions.
 */
using StackExchange.Redis;
using WELDEREX.Tool.Redis.Abstractions;

namespace WELDEREX.Tool.Redis;

/// <summary>
/// IRedisClient on StackExchange.Redis. The constructor only keeps the configuration options; Init
/// connects with them.
/// </summary>
public class RedisClient : IRedisClient
{
    private readonly ConfigurationOptions _configuration;
    private IDatabase _database = null!;

    public RedisClient(ConfigurationOptions configuration)
    {
        _configuration = configuration;
    }

    public async Task Init()
    {
        var connection = await ConnectionMultiplexer.ConnectAsync(_configuration);
        _database = connection.GetDatabase();
    }

    public async Task<bool> Set(string key, string? value, TimeSpan? expiry)
    {
        return await _database.StringSetAsync(key, value, expiry);
    }

    public async Task<string?> Get(string key)
    {
        return await _database.StringGetAsync(key);
    }

    public async Task<bool> Del(string key)
    {
        return await _database.KeyDeleteAsync(key);
    }

    public async Task<long> RPush(string key, params string[] values)
    {
        // ListRightPushAsync takes RedisValue items, so each string is converted first; pushing
        // "a", "b", "c" onto a new key returns 3.
        return await _database.ListRightPushAsync(key, Array.ConvertAll(values, value => (RedisValue)value));
    }

    public async Task<string?> RPop(string key)
    {
        return await _database.ListRightPopAsync(key);
    }

    public async Task<string?> LPop(string key)
    {
        return await _database.ListLeftPopAsync(key);
    }

    public async Task<string[]?> LPop(string key, long count)
    {
        // When the key is gone, the library returns a null array, and ToStringArray passes it on
        // as null; the ! only silences the nullable warning.
        return (await _database.ListLeftPopAsync(key, count)).ToStringArray()!;
    }

    public async Task<long> LLen(string key)
    {
        return await _database.ListLengthAsync(key);
    }
}

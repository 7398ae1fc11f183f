namespace WELDEREX.Tool.Redis.Abstractions;

/// <summary>
/// Client for one cache server; each member runs the Redis command of its name. Init must complete
/// before any other member is called.
/// </summary>
public interface IRedisClient
{
    /// <summary>
    /// Connects to the server; throws when it cannot be reached.
    /// </summary>
    Task Init();

    Task<bool> Set(string key, string? value, TimeSpan? expiry);

    /// <summary>
    /// Returns null for a missing key.
    /// </summary>
    Task<string?> Get(string key);

    /// <summary>
    /// Returns whether a key was removed.
    /// </summary>
    Task<bool> Del(string key);

    /// <summary>
    /// Appends the values at the right end and returns the list length after the push.
    /// </summary>
    Task<long> RPush(string key, params string[] values);

    /// <summary>
    /// Pops return null for a missing key or an empty list.
    /// </summary>
    Task<string?> RPop(string key);

    Task<string?> LPop(string key);

    Task<string[]?> LPop(string key, long count);

    Task<long> LLen(string key);
}

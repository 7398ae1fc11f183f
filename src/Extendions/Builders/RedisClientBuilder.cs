using WELDEREX.Tool.Redis.Abstractions;
using StackExchange.Redis;

namespace WELDEREX.Tool.Redis.Extendions.Builders;

/// <summary>
/// Fluent builder for the cache-server connection string; each With call overwrites one setting and
/// returns the same instance, so the last call for a setting wins.
/// </summary>
public class RedisClientBuilder
{
    private string? _clientName = null;
    private string? _password = null;
    private string? _user = null;

    /// <summary>
    /// Defaults used when no With call changes them: local endpoint, 6 connect retries, 1000 ms
    /// connect timeout, 2000 ms between reconnect attempts.
    /// </summary>
    private string _endPoint = "127.0.0.1:6379";
    private int _connectRetry = 6;
    private int _connectTimeout = 1000;
    private int _reconnectTime = 2000;

    public RedisClientBuilder()
    {
    }

    public RedisClientBuilder WithIPAndPort(string ip, int port)
    {
        _endPoint = $"{ip}:{port}";
        return this;
    }

    public RedisClientBuilder WithEndpoint(string endPoint)
    {
        _endPoint = endPoint;
        return this;
    }

    public RedisClientBuilder WithConnectRetry(int connectRetry)
    {
        _connectRetry = connectRetry;
        return this;
    }

    public RedisClientBuilder WithConnectTimeout(int connectTimeout)
    {
        _connectTimeout = connectTimeout;
        return this;
    }

    public RedisClientBuilder WithClientName(string? clientName)
    {
        _clientName = clientName;
        return this;
    }

    public RedisClientBuilder WithUser(string? user)
    {
        _user = user;
        return this;
    }

    public RedisClientBuilder WithPassword(string? password)
    {
        _password = password;
        return this;
    }

    public RedisClientBuilder WithReconnectTime(int reconnectTime)
    {
        _reconnectTime = reconnectTime;
        return this;
    }

    public IRedisClient Build()
    {
        // Null client name, user or password stay unset in the options, so unset fields fall back
        // to the library defaults.
        var configuration = new ConfigurationOptions
        {
            EndPoints =
            {
                _endPoint
            },
            ConnectRetry = _connectRetry,
            ConnectTimeout = _connectTimeout,
            ClientName = _clientName,
            Password = _password,
            User = _user,
            ReconnectRetryPolicy = new LinearRetry(_reconnectTime)
        };
        // The options are built anew on each call, so settings are fixed at Build time and later
        // With calls do not affect a client already built.
        return new RedisClient(configuration);
    }
}

/*
 * Builds one Redis client from options set by the caller and registers it as a singleton.
 * ConnectToRedis then connects it once at startup by blocking on its initialisation.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using WELDEREX.Tool.Redis.Abstractions;
using WELDEREX.Tool.Redis.Extendions.Builders;

namespace WELDEREX.Tool.Redis.Extensions
{
    public static class AspExtensions
    {
        public static IServiceCollection AddRedisClient(this IServiceCollection services,
            Action<RedisClientOptions> options)
        {
            var opts = new RedisClientOptions();
            options.Invoke(opts);
            var builder = new RedisClientBuilder()
                .WithEndpoint(opts.EndPoint!)
                .WithPassword(opts.Password);
            // A timeout that is null, zero or negative is skipped, so the builder keeps its
            // default of 1000.
            if (opts.ConnectTimeout != null && opts.ConnectTimeout > 0)
            {
                builder.WithConnectTimeout(opts.ConnectTimeout.Value);
            }

            var client = builder.Build();
            services.AddSingleton(client);

            return services;
        }

        public static IApplicationBuilder ConnectToRedis(this IApplicationBuilder app)
        {
            var redisClient = app.ApplicationServices.GetService<IRedisClient>();
            // Wait blocks startup until Init finishes. With no client registered, the call is
            // skipped.
            redisClient?.Init()
                .Wait();
            return app;
        }
    }
}

/*
 * Wraps an IRedisClient with two families of helpers. Stack and queue helpers treat one Redis list
 * key as a container: the stack pushes and pops at the right end, while the queue pushes at the
 * right and pops from the left. Both clear the key with Del and size it with LLen. Typed Set
 * helpers store a value as text through Set with an optional expiry, and the matching Get helpers
 * read that text back and parse it, returning null when parsing fails.
 */
using System.Globalization;
using WELDEREX.Tool.Redis.Abstractions;

namespace WELDEREX.Tool.Redis.Extensions
{
    public static class IRedisClientExtensions
    {
        /// <summary>
        /// SetDateTime uses this format, and it is also the default in GetDateTime, so a stored
        /// time parses back; only whole seconds are kept, so 12:30:45.900 is stored and read back
        /// as 12:30:45.
        /// </summary>
        public const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// Pushes at the right, and StackPop takes from the right, so after pushing "a" then "b"
        /// the first pop returns "b".
        /// </summary>
        public static async Task<long> StackPush(this IRedisClient client, string key, string value)
        {
            return await client.RPush(key, value);
        }

        public static async Task<string?> StackPop(this IRedisClient client, string key)
        {
            return await client.RPop(key);
        }

        /// <summary>
        /// Deletes the whole key. StackClear and QueueClear make the same call, and both length
        /// helpers use LLen, so a key may be read through either view.
        /// </summary>
        public static async Task<bool> StackClear(this IRedisClient client, string key)
        {
            return await client.Del(key);
        }

        public static async Task<long> StackLen(this IRedisClient client, string key)
        {
            return await client.LLen(key);
        }

        /// <summary>
        /// Pushes every value at the right in argument order; QueuePop takes from the left, so
        /// pushing "a", "b" yields "a" first.
        /// </summary>
        public static async Task<long> QueuePush(this IRedisClient client, string key, params string[] values)
        {
            return await client.RPush(key, values);
        }

        public static async Task<string?> QueuePop(this IRedisClient client, string key)
        {
            return await client.LPop(key);
        }

        /// <summary>
        /// Takes count items from the left end through a single LPop call, oldest first.
        /// </summary>
        public static async Task<string[]?> QueuePop(this IRedisClient client, string key, long count)
        {
            return await client.LPop(key, count);
        }

        public static async Task<bool> QueueClear(this IRedisClient client, string key)
        {
            return await client.Del(key);
        }

        public static async Task<long> QueueLen(this IRedisClient client, string key)
        {
            return await client.LLen(key);
        }

        /// <summary>
        /// Every Set helper formats with the parameterless ToString, so numbers follow the current
        /// culture, and true is stored as "True". A null value reaches Set as null text, and a null
        /// timeSpan is passed through unchanged.
        /// </summary>
        public static async Task<bool> SetBool(this IRedisClient client, string key, bool? value, TimeSpan? timeSpan = null)
        {
            return await client.Set(key, value?.ToString(), timeSpan);
        }

        public static async Task<bool> SetSbyte(this IRedisClient client, string key, sbyte? value, TimeSpan? timeSpan = null)
        {
            return await client.Set(key, value?.ToString(), timeSpan);
        }

        public static async Task<bool> SetByte(this IRedisClient client, string key, byte? value, TimeSpan? timeSpan = null)
        {
            return await client.Set(key, value?.ToString(), timeSpan);
        }

        public static async Task<bool> SetShort(this IRedisClient client, string key, short? value, TimeSpan? timeSpan = null)
        {
            return await client.Set(key, value?.ToString(), timeSpan);
        }

        public static async Task<bool> SetUShort(this IRedisClient client, string key, ushort? value, TimeSpan? timeSpan = null)
        {
            return await client.Set(key, value?.ToString(), timeSpan);
        }

        public static async Task<bool> SetInt(this IRedisClient client, string key, int? value, TimeSpan? timeSpan = null)
        {
            return await client.Set(key, value?.ToString(), timeSpan);
        }

        public static async Task<bool> SetUInt(this IRedisClient client, string key, uint? value, TimeSpan? timeSpan = null)
        {
            return await client.Set(key, value?.ToString(), timeSpan);
        }

        public static async Task<bool> SetLong(this IRedisClient client, string key, long? value, TimeSpan? timeSpan = null)
        {
            return await client.Set(key, value?.ToString(), timeSpan);
        }

        public static async Task<bool> SetULong(this IRedisClient client, string key, ulong? value, TimeSpan? timeSpan = null)
        {
            return await client.Set(key, value?.ToString(), timeSpan);
        }

        public static async Task<bool> SetFloat(this IRedisClient client, string key, float? value, TimeSpan? timeSpan = null)
        {
            return await client.Set(key, value?.ToString(), timeSpan);
        }

        public static async Task<bool> SetDouble(this IRedisClient client, string key, double? value, TimeSpan? timeSpan = null)
        {
            return await client.Set(key, value?.ToString(), timeSpan);
        }

        public static async Task<bool> SetDecimal(this IRedisClient client, string key, decimal? value, TimeSpan? timeSpan = null)
        {
            return await client.Set(key, value?.ToString(), timeSpan);
        }

        /// <summary>
        /// Formats with DateTimeFormat under the current culture. The DateTime kind is not written,
        /// so UTC and local times with the same clock reading are stored identically.
        /// </summary>
        public static async Task<bool> SetDateTime(this IRedisClient client, string key, DateTime? dateTime, TimeSpan? timeSpan = null)
        {
            return await client.Set(key, dateTime?.ToString(DateTimeFormat), timeSpan);
        }

        /// <summary>
        /// Every Get helper follows this shape: fetch the text, TryParse it under the current
        /// culture, and return null when the text is null or does not parse. A missing value and a
        /// malformed one therefore look the same to callers. bool.TryParse ignores case, so "True"
        /// written by SetBool reads back as true.
        /// </summary>
        public static async Task<bool?> GetBool(this IRedisClient client, string key)
        {
            var redisValue = await client.Get(key);
            if (bool.TryParse(redisValue, out var value))
            {
                return value;
            }
            
            return null;
        }

        public static async Task<sbyte?> GetSByte(this IRedisClient client, string key)
        {
            var redisValue = await client.Get(key);
            if (sbyte.TryParse(redisValue, out var value))
            {
                return value;
            }
            
            return null;
        }

        public static async Task<byte?> GetByte(this IRedisClient client, string key)
        {
            var redisValue = await client.Get(key);
            // Out-of-range text fails the parse rather than wrapping, so "300" stored under this
            // key yields null here.
            if (byte.TryParse(redisValue, out var value))
            {
                return value;
            }
            
            return null;
        }

        public static async Task<short?> GetShort(this IRedisClient client, string key)
        {
            var redisValue = await client.Get(key);
            if (short.TryParse(redisValue, out var value))
            {
                return value;
            }
            
            return null;
        }

        public static async Task<ushort?> GetUShort(this IRedisClient client, string key)
        {
            var redisValue = await client.Get(key);
            if (ushort.TryParse(redisValue, out var value))
            {
                return value;
            }
            
            return null;
        }

        public static async Task<int?> GetInt(this IRedisClient client, string key)
        {
            var redisValue = await client.Get(key);
            if (int.TryParse(redisValue, out var value))
            {
                return value;
            }
            
            return null;
        }

        public static async Task<uint?> GetUInt(this IRedisClient client, string key)
        {
            var redisValue = await client.Get(key);
            if (uint.TryParse(redisValue, out var value))
            {
                return value;
            }
            
            return null;
        }

        public static async Task<long?> GetLong(this IRedisClient client, string key)
        {
            var redisValue = await client.Get(key);
            if (long.TryParse(redisValue, out var value))
            {
                return value;
            }
            
            return null;
        }

        public static async Task<ulong?> GetULong(this IRedisClient client, string key)
        {
            var redisValue = await client.Get(key);
            if (ulong.TryParse(redisValue, out var value))
            {
                return value;
            }
            
            return null;
        }

        public static async Task<float?> GetFloat(this IRedisClient client, string key)
        {
            var redisValue = await client.Get(key);
            // Text written by SetDouble also parses here, rounded to the nearest float, so a
            // stored "0.1" comes back as 0.1f rather than the double 0.1.
            if (float.TryParse(redisValue, out var value))
            {
                return value;
            }
            
            return null;
        }

        public static async Task<double?> GetDouble(this IRedisClient client, string key)
        {
            var redisValue = await client.Get(key);
            if (double.TryParse(redisValue, out var value))
            {
                return value;
            }
            
            return null;
        }

        public static async Task<decimal?> GetDecimal(this IRedisClient client, string key)
        {
            var redisValue = await client.Get(key);
            if (decimal.TryParse(redisValue, out var value))
            {
                return value;
            }
            
            return null;
        }

        /// <summary>
        /// format must match the stored text exactly, including the current culture's time
        /// separator, since a null provider selects that culture. DateTimeStyles.None gives a
        /// result of Kind Unspecified whatever kind was stored.
        /// </summary>
        public static async Task<DateTime?> GetDateTime(this IRedisClient client, string key, string format = DateTimeFormat)
        {
            var redisValue = await client.Get(key);
            if (DateTime.TryParseExact(redisValue, format, null, DateTimeStyles.None ,out var value))
            {
                return value;
            }
            
            return null;
        }
    }
}

/*
 * Results of the licensing client's operations: success or failure with an error message, an
 * optional value, and an optional status code. The static factories build them, From copies a
 * result without its value, and OnSuccess chains asynchronous steps that run only while every
 * earlier step succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Unity.Licensing.Infrastructure
{
    public class Result
    {
        protected Result(bool success, string error)
        {
            Success = success;
            Error = error;
        }

        public bool Success { get; }

        public string Error { get; }

        public static Result<T> Ok<T>(T value) => new Result<T>(true, null, value);

        public static Result<T> Fail<T>(string error, T value) => new Result<T>(false, error, value);

        public static ResultWithCode<T> Ok<T>(T value, int code) => new ResultWithCode<T>(true, code, null, value);

        public static ResultWithCode<T> Fail<T>(int code, string error, T value) => new ResultWithCode<T>(false, code, error, value);

        public static ResultWithCode From(ResultWithCode result) => new ResultWithCode(result.Success, result.Code, result.Error);
    }

    public class Result<T> : Result
    {
        protected internal Result(bool success, string error, T value) : base(success, error)
        {
            Value = value;
        }

        public T Value { get; }
    }

    public class ResultWithCode : Result
    {
        protected internal ResultWithCode(bool success, int code, string error) : base(success, error)
        {
            Code = code;
        }

        public int Code { get; }

        /// <summary>
        /// A success keeps its message in Error, where callers read the text to pass on.
        /// </summary>
        public static ResultWithCode Ok(int code, string message = null) => new ResultWithCode(true, code, message);

        public static ResultWithCode Fail(int code, string error) => new ResultWithCode(false, code, error);
    }

    public class ResultWithCode<T> : ResultWithCode
    {
        protected internal ResultWithCode(bool success, int code, string error, T value) : base(success, code, error)
        {
            Value = value;
        }

        public T Value { get; }
    }

    public class AggregatedResultsWithCode<T> : ResultWithCode
    {
        internal AggregatedResultsWithCode(bool success, int code, string error, IList<ResultWithCode<T>> results) : base(success, code, error)
        {
            ResultsWithCode = results;
        }

        public IList<ResultWithCode<T>> ResultsWithCode { get; }
    }

    public static class ResultExtensions
    {
        public static async Task<ResultWithCode<T>> OnSuccess<T>(this Task<ResultWithCode<T>> previous, Func<T, Task<ResultWithCode<T>>> next)
        {
            var result = await previous;
            return result.Success ? await next(result.Value) : result;
        }

        /// <summary>
        /// Succeeds when any result succeeded, with the first success's code; otherwise fails with the
        /// given message and the first failure's code. Every result is kept, in order.
        /// </summary>
        public static AggregatedResultsWithCode<T> AnySuccessWithCode<T>(this IEnumerable<ResultWithCode<T>> results, string error)
        {
            var list = results.ToList();
            var success = list.FirstOrDefault(x => x.Success);
            return success != null
                ? new AggregatedResultsWithCode<T>(true, success.Code, null, list)
                : new AggregatedResultsWithCode<T>(false, list.FirstOrDefault()?.Code ?? 0, error, list);
        }
    }
}

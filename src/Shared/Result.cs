/*
 * Carries every service answer: a success flag, a message, optional data and an EnumRespType that
 * BaseController.Execute turns into an HTTP status. Each static factory sets Type to match its
 * name, and only the two Success factories set IsSuccess to true.
 */
namespace Shared
{
    public enum EnumRespType
    {
        Success,
        NotFound,
        BadRequest,
        ValidationError,
        DuplicateRecord
    }

    public class Result<T>
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; } = string.Empty;
        public T? Data { get; set; }
        public EnumRespType Type { get; set; }

        public static Result<T> Success(T data, string message = "Success")
        {
            return new Result<T> { IsSuccess = true, Data = data, Message = message, Type = EnumRespType.Success };
        }

        /// <summary>
        /// Success with no data leaves Data at its default, which is null for reference types.
        /// </summary>
        public static Result<T> Success(string message)
        {
            return new Result<T> { IsSuccess = true, Message = message, Type = EnumRespType.Success };
        }

        /// <summary>
        /// The error factories leave IsSuccess false and Data at its default, so the caller reads
        /// Message for the reason.
        /// </summary>
        public static Result<T> NotFoundError(string message)
        {
            return new Result<T> { Message = message, Type = EnumRespType.NotFound };
        }

        public static Result<T> BadRequestError(string message)
        {
            return new Result<T> { Message = message, Type = EnumRespType.BadRequest };
        }

        public static Result<T> ValidationError(string message)
        {
            return new Result<T> { Message = message, Type = EnumRespType.ValidationError };
        }

        public static Result<T> DuplicateRecordError(string message)
        {
            return new Result<T> { Message = message, Type = EnumRespType.DuplicateRecord };
        }
    }
}

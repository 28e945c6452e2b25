namespace Gem2Go.Contracts.Models.Api.AccessControl._Base
{
    /// <summary>
    /// Body of a Talberex REST answer: Code 200 means ok, Data holds the payload.
    /// </summary>
    public class ApiResponse<T>
    {
        public int Code { get; set; }
        public string Message { get; set; }
        public T Data { get; set; }
        public Pagination Pagination { get; set; }
    }

    public class Pagination
    {
        public int? LastPage { get; set; }
    }

    /// <summary>
    /// A failed call: the HTTP status (0 when the server was not reached) and the server's message.
    /// </summary>
    public class ApiError
    {
        public int Code { get; set; }
        public string Message { get; set; }
        public string MissingInput { get; set; }
    }
}

/*
 * Wraps a REST response body or a plain message as an exception whose string form is just that
 * message.
 */
using System;
using RestSharp;

namespace RalviRix.Mobile.Api.Client
{
    /// <summary>
    /// Api Exception
    /// </summary>
    public class ApiException : Exception
    {
        public ApiException(IRestResponse response) : base(response?.Content) {}
        public ApiException(string message) : base(message) {}

        public override string ToString()
        {
            return this.Message;
        }
    }
}

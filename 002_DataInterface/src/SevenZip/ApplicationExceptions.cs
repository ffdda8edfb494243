/*
 * Two exception types with fixed messages for invalid parameters and corrupt input data.
 */
using System;

namespace SevenZip
{
    class InvalidParamException : ApplicationException
    {
        public InvalidParamException() : base("Invalid Parameter") { }
    }

    class DataErrorException : ApplicationException
    {
        public DataErrorException() : base("Data Error") { }
    }
}

/*
 * Response holding a single token string.
 */
using System;

namespace Bratazo.Common.Api
{
    public class GenerateUser2TokenResponse
    {
        public String Token { set; get; }
    }
}

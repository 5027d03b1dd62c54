/*
 * Base for OAuth tokens, holding the token string, its type, an absolute expiry and an optional id
 * token.
 */
using System;

namespace Core.API
{
    public abstract class BaseToken : IEquatable<BaseToken>
    {
        public string Token { get; set; }
        public OAuthTokenType Type { get; set; }
        public DateTime ExpirationDate { get; set; }

        public string IdToken { get; set; }

        /// <summary>
        /// The expiry is computed from the local clock, DateTime.Now, plus the given seconds, so a
        /// negative value gives a date in the past.
        /// </summary>
        protected BaseToken(string token, OAuthTokenType type, int expiresAfterSeconds, string idToken = "") : this(token, type, DateTime.Now.AddSeconds(expiresAfterSeconds), idToken)
        {
        }

        protected BaseToken(string token,  OAuthTokenType type, DateTime expirationDate, string idToken = "")
        {
            Guard.ArgumentNull(token, nameof(token));

            Token = token;
            Type = type;
            ExpirationDate = expirationDate;
            IdToken = idToken;
        }

        /// <summary>
        /// Compared against local time, and true from the exact expiration instant onward.
        /// </summary>
        public bool IsExpired => DateTime.Now >= ExpirationDate;

        /// <summary>
        /// Equal when type and token string match and the expiry dates differ by less than 10 ms.
        /// IdToken takes no part in the comparison.
        /// </summary>
        public bool Equals(BaseToken other)
        {
            var span = ExpirationDate.Subtract(other.ExpirationDate);
            
            bool isExpirationDateEqual = Math.Abs(span.TotalMilliseconds) < 10;
            bool isTypeEqual = Type == other.Type;
            bool isTokenEqual = Token.Equals(other.Token);
            
            return isTypeEqual && isTokenEqual && isExpirationDateEqual;
        }

        public override string ToString() => Token;
    }
}

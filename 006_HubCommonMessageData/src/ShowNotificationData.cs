/*
 * Notification request data with value equality over its id, body arguments and optional count, so
 * instances with the same three values compare equal and hash alike. The typed Equals compares the
 * fields, and the object overload first requires the exact same runtime type before delegating, so
 * a subclass instance never equals a base instance.
 */
using System;

namespace Hub.Common.MessageData
{
    public class ShowNotificationData : IHubMessageData, IEquatable<ShowNotificationData>
    {
        public string NotificationId { get; set; }

        public string BodyArgs { get; set; }

        public int? BodyCount { get; set; }

        public bool Equals(ShowNotificationData other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // String == compares content ordinally, and nullable == treats two nulls as equal and
            // a null against a value as unequal.
            return this.NotificationId == other.NotificationId &&
                   this.BodyArgs == other.BodyArgs &&
                   this.BodyCount == other.BodyCount;
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The exact type check keeps equality symmetric when subclasses are involved.
            return obj.GetType() == this.GetType() && this.Equals((ShowNotificationData)obj);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply wrap on overflow instead of throwing in checked builds.
            unchecked
            {
                // Uses a multiply-by-397-then-XOR pattern; null strings contribute 0, and a null
                // BodyCount also hashes to 0.
                var hashCode = this.NotificationId != null ? this.NotificationId.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ (this.BodyArgs != null ? this.BodyArgs.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ this.BodyCount.GetHashCode();
                return hashCode;
            }
        }
    }
}

using Common.DB.Models;

namespace Core.DB
{

    public interface IMarketingMessageRepository : IRepository<Notification>
    {
        /// <summary>
        /// Initializes the database before marketing messages are updated based on new remote messages.
        /// </summary>
        void InitializeDatabase();
        /// <summary>                                                                                 
        /// Checks if a marketing message of the id was already processed and thus stored.
        /// </summary>
        /// <param name="messageId">Th market message id to check for existence.</param>
        bool HasMarketingMessageWithId(long messageId);
    }
}

using System;

namespace Talrotro.Api.FavoriteFieldsProxyService
{
    /// <summary>
    /// A request to the favorite fields service
    /// </summary>
    [Serializable]
    public class Request
    {
        public string UserId;
        /// <summary>
        /// The fields to store as the user's favorites; left null, the request only reads them
        /// </summary>
        public string[] Fields;
    }
}

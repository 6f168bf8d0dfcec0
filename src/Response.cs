using System;

namespace Talrotro.Api.FavoriteFieldsProxyService
{
    /// <summary>
    /// The reply of the favorite fields service
    /// </summary>
    [Serializable]
    public class Response
    {
        public string UserId;
        /// <summary>
        /// The user's favorite fields as the service holds them
        /// </summary>
        public string[] Fields;
    }
}

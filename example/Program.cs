/*
 * Reads a user ID and an optional comma-separated field list from the command line, sends them as
 * one request through the factory's proxy and prints the user ID and fields of the reply. With no
 * arguments it prints usage and returns 1.
 */
using System;
using Talrotro.Api.FavoriteFieldsProxyService;

namespace Example
{
    /// <summary>
    /// Stores or reads a user's favorite fields: Example USERID [FIELD,FIELD,...]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("usage: Example USERID [FIELD,FIELD,...]");
                return 1;
            }
            Request request = new Request();
            request.UserId = args[0];
            if (args.Length > 1)
            {
                // A second argument makes the request store fields: "Name,City" gives { "Name",
                // "City" }. Without it Fields stays null and the request only reads.
                request.Fields = args[1].Split(',');
            }
            using (IFavoriteFieldsServiceProxy proxy = FavoritesServiceProxyFactory.GetFavoriteFieldsServiceProxy())
            {
                // Ending right after beginning blocks until the reply comes.
                Response response = proxy.EndRequest(proxy.BeginRequest(request, null, null));
                Console.WriteLine("{0}: {1}", response.UserId, string.Join(", ", response.Fields));
            }
            return 0;
        }
    }
}

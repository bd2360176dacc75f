/*
 * Keeps a user's wishlist on the server, or, when no one is signed in, in a JSON file in the
 * application data folder mirrored by an in-memory list. Public methods branch on
 * ProfileService.IsAuthorized: signed-in calls go to the wishlist endpoints with Hydra headers,
 * and the rest work on the cached list. GetCachedWishlistItemsAsync loads the cache lazily, and
 * SaveCacheAsync writes it back in full. Reads and edits of the list are guarded by a lock on the
 * file name constant. When a token arrives, cached items are pushed to the server and the local
 * file is dropped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TelnoZa.Contracts;
using TelnoZa.CoreResources;
using TelnoZa.Exceptions;
using TelnoZa.Extentions;
using TelnoZa.Models;
using TelnoZa.Utils;

namespace TelnoZa.Services
{
    public class WishlistService : IWishlistService
    {
        /// <summary>
        /// File name under the application data folder that holds the signed-out wishlist. The same
        /// constant string is also the lock object for the cache.
        /// </summary>
        private const string WishlistPath = "Wishlist.txt";
        private readonly ILogService _logService;
        private readonly IBaseAPI BaseAPI;
        private readonly IProfileService ProfileService;
        private readonly IProductsService ProductsService;
        private readonly IAuthService AuthService;

        /// <summary>
        /// In-memory copy of the file. Null means not loaded yet, and GetCachedWishlistItemsAsync
        /// fills it on first use so the add and remove paths have a list to edit.
        /// </summary>
        private List<WishlistItem> CachedWishlistItems;

        public WishlistService(ILogService logService, 
                               IBaseAPI baseAPI, 
                               IProfileService profileService, 
                               IProductsService productsService,
                               IAuthService authService)
        {
            _logService = logService;
            BaseAPI = baseAPI;
            ProfileService = profileService;
            ProductsService = productsService;
            AuthService = authService;
            AuthService.TokenChanged += AuthService_TokenChanged;
        }

        /// <summary>
        /// On sign-in, moves every cached item to the server, then deletes the file and clears the
        /// cache. On sign-out, it preloads the cache so later signed-out edits find a list.
        /// Failures here are only logged.
        /// </summary>
        private async void AuthService_TokenChanged(object sender, TokenChangedEventArgs e)
        {
            string path = $"{Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create)}{Path.DirectorySeparatorChar}{WishlistPath}";
            try
            {
                if (e.Token.NotNullOrWhiteSpace())
                {
                    var tasks = new List<Task>();
                    foreach (var item in await GetCachedWishlistItemsAsync())
                    {
                        // Each item goes through AddProductToWishlistAsync. That call posts to the
                        // server only if ProfileService already reports authorized at this moment;
                        // otherwise it finds the item already cached and does nothing.
                        tasks.Add(AddProductToWishlistAsync(item.ProductId));
                    }

                    await Task.WhenAll(tasks);
                    // The file is deleted only after all uploads finish. If any upload throws, the
                    // catch skips the deletion and the cache stays as it was.
                    File.Delete(path);
                    CachedWishlistItems = null;
                }
                else
                {
                    await GetCachedWishlistItemsAsync();
                }
            }
            catch (Exception ex)
            {
                _logService.Debug(this, exception: ex);
            }
        }

        public async Task<IEnumerable<WishlistItem>> GetWishlistItemsWithDetailsAsync()
        {
            try
            {
                // Signed-in or not, the items come from GetWishlistItemsAsync, so this works for
                // both server and cached lists.
                var wishlistItems = await GetWishlistItemsAsync();

                var productTasks = new List<Task<Product>>();
                var colorTasks = new List<Task<IEnumerable<Product>>>();
                // Copied into a list so items can be indexed. Product and colour requests are
                // queued in the same order, so index i of each task list matches result[i].
                var result = wishlistItems.ToList();
                result.ForEach(x =>
                {
                    productTasks.Add(ProductsService.GetProductWithVariantsAsync(x.ProductId));
                    colorTasks.Add(ProductsService.GetProductsGroupAsync(x.ProductId, true));
                });

                // Waits for every request of both kinds. If any fails, the exception is logged and
                // rethrown and no partial result is returned.
                await Task.WhenAll(Task.WhenAll(productTasks), Task.WhenAll(colorTasks));

                for (int i = 0; i < productTasks.Count; i++)
                {
                    result[i].Product = productTasks[i].Result;
                    // Every returned product is flagged as in the wishlist because it was loaded
                    // from that list.
                    result[i].Product.IsInWishlist = true;
                    result[i].Colors = colorTasks[i].Result.ToList();
                }

                return result;
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
                throw;
            }
        }

        public async Task<IEnumerable<WishlistItem>> GetWishlistItemsAsync()
        {
            try
            {
                // Signed-out users read the local cache instead of the server.
                if (!ProfileService.IsAuthorized)
                {
                    return await GetCachedWishlistItemsAsync();
                }

                var userId = ProfileService.UserId;
                var response = await BaseAPI.SendAsync<List<WishlistItem>>($"{Constants.USERS_URL}{userId}/wishlist_items",
                                                                          RequestMethodType.GET, 
                                                                          deserializeFunc: BaseAPI.DeserializeHydraMember<List<WishlistItem>>, 
                                                                          headers: BaseAPI.GetHydraHeaders());

                // A 401 from the server falls back to the local cache instead of failing. Any
                // other non-success response throws.
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    return await GetCachedWishlistItemsAsync();
                }
                else if (!response.Succeed) throw new APIResponseException(response);

                return response.ResponseObject;
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
                throw;
            }
        }

        private Task<IEnumerable<WishlistItem>> GetCachedWishlistItemsAsync()
        {
            // Runs on the thread pool so the file read stays off the caller's thread. The lock
            // orders it with the add, remove and save paths.
            return Task.Run<IEnumerable<WishlistItem>>(() =>
            {
                try
                {
                    lock (WishlistPath)
                    {
                        // Once loaded, the same list instance is returned on every call, so
                        // callers see later in-memory edits.
                        if (CachedWishlistItems != null) return CachedWishlistItems;

                        // Assigned before the file is read. A missing file therefore leaves an
                        // empty cached list, and a read or parse failure also leaves that empty
                        // list cached while this call throws.
                        CachedWishlistItems = new List<WishlistItem>();
                        var path = $"{Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create)}{Path.DirectorySeparatorChar}{WishlistPath}";
                        if (!File.Exists(path))
                        {
                            return CachedWishlistItems;
                        }

                        var str = File.ReadAllText(path);
                        // The file holds a JSON array whose items carry only Id and ProductId, as
                        // written by SaveCacheAsync.
                        CachedWishlistItems = JsonConvert.DeserializeObject<List<WishlistItem>>(str);

                        return CachedWishlistItems;
                    }
                }
                catch (Exception e)
                {
                    _logService.Debug(this, exception: e);
                    throw;
                }
            });
        }

        public async Task AddProductToWishlistAsync(string productId)
        {
            try
            {
                if (!ProfileService.IsAuthorized)
                {
                    await AddProductToCachedWishlistAsync(productId);
                    return;
                }

                var request = new
                {
                    product = productId
                };

                var response = await BaseAPI.SendAsync(Constants.WISHLIST_URL, RequestMethodType.POST, request, headers: BaseAPI.GetHydraHeaders());
                // A failed POST still counts as success when the lowercased error text contains
                // the given phrase. Any other failure throws with the server's error text.
                if (!response.Succeed && !response.Errors.ToLowerInvariant().Contains("товар вже додано до списку обраних"))
                {
                    throw new Exception(response.Errors);
                }
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
                throw;
            }
        }

        private async Task AddProductToCachedWishlistAsync(string productId)
        {
            try
            {
                lock (WishlistPath)
                {
                    // CachedWishlistItems must already be loaded here. Adding a product that is
                    // already cached keeps the single entry and skips the save.
                    if (CachedWishlistItems.Any(x => x.ProductId == productId)) return;

                    // A new GUID string becomes the item id, which
                    // RemoveProductFromCachedWishlistAsync later matches when the item is removed.
                    CachedWishlistItems.Add(new WishlistItem()
                    {
                        Id = $"{Guid.NewGuid()}",
                        ProductId = productId
                    });
                }

                // Saved after the lock is released, because SaveCacheAsync takes the lock itself
                // on another thread.
                await SaveCacheAsync();
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
                throw;
            }
        }


        public async Task RemoveProductFromWishlistAsync(string itemId)
        {
            try
            {
                if (!ProfileService.IsAuthorized)
                {
                    await RemoveProductFromCachedWishlistAsync(itemId);
                    return;
                }

                var response = await BaseAPI.SendAsync($"{Constants.WISHLIST_URL}/{itemId}", RequestMethodType.DELETE, headers: BaseAPI.GetHydraHeaders());
                if (!response.Succeed)
                {
                    // A 404 counts as success, so removing an item that is already gone does not
                    // throw.
                    if (response.StatusCode != HttpStatusCode.NotFound) throw new Exception(response.Errors);
                }
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
                throw;
            }
        }

        private async Task RemoveProductFromCachedWishlistAsync(string itemId)
        {
            try
            {
                // An unknown id returns without changing the list or saving.
                var item = CachedWishlistItems.FirstOrDefault(x => x.Id == itemId);
                if (item == null)
                {
                    return;
                }

                lock (WishlistPath)
                {
                    CachedWishlistItems.Remove(item);
                }
                await SaveCacheAsync();
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
                throw;
            }
        }

        private Task SaveCacheAsync()
        {
            return Task.Run(() =>
            {
                try
                {
                    var path = $"{Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create)}{Path.DirectorySeparatorChar}{WishlistPath}";
                    lock (WishlistPath)
                    {
                        // Writes only Id and ProductId for each item, so the product details and
                        // colours attached to cached items by GetWishlistItemsWithDetailsAsync
                        // never reach the file. The whole file is replaced on each save.
                        var str = JsonConvert.SerializeObject(CachedWishlistItems.Select(x => new WishlistItem() 
                                                                                      { 
                                                                                          Id = x.Id, 
                                                                                          ProductId = x.ProductId 
                                                                                      }));
                        File.WriteAllText(path, str);
                    }
                }
                catch (Exception e)
                {
                    _logService.Debug(this, exception: e);
                    throw;
                }
            });
        }
    }
}

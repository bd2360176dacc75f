/*
 * Product comment operations: paged reading, posting with optional photos, and adding or removing
 * a like.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TelnoZa.Models;

namespace TelnoZa.Contracts
{
    public interface ICommentsService
    {
        /// <summary>
        /// page selects which slice to fetch; itemsPerPage defaults to 30.
        /// </summary>
        Task<List<Comment>> GetComments(string productId, int page, int itemsPerPage = 30, CancellationToken cancellationToken = default);
        /// <summary>
        /// productId and parentId both have defaults, so either one may be left out.
        /// </summary>
        Task SendCommentAsync(string message, string productId = default, string parentId = default, List<string> photos = null, CancellationToken cancellationToken = default);
        Task LikeCommentAsync(string commentId, CancellationToken cancellationToken = default);
        Task DeleteLikeAsync(string commentId, CancellationToken cancellationToken = default);
    }
}

/*
 * Reads and posts product comments and comment likes through the shop API, turning any
 * unsuccessful response into a ResponseException that carries the response. Posting a comment
 * first loads the current user for the author fields. When photos are given, it then uploads them
 * in a separate multipart request addressed by the id the server assigned to the new comment.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelnoZa.Contracts;
using TelnoZa.Exceptions;
using TelnoZa.Extentions;
using TelnoZa.Models;
using TelnoZa.Models.DTO;

namespace TelnoZa.Services
{
	public class CommentsService : ICommentsService
	{
		private readonly ILogService _logService;
		private readonly IBaseAPI _baseAPI;
		private readonly IProfileService _profileService;

		public CommentsService(
			IProfileService profileService,
			ILogService logService,
			IBaseAPI baseAPI)
		{
			_profileService = profileService;
			_logService = logService;
			_baseAPI = baseAPI;
		}

		public async Task<List<Comment>> GetComments(string productId, int page, int itemsPerPage = 30, CancellationToken cancellationToken = default)
		{
			// The query keys come from the parameter names, so they are "page" and "itemsPerPage".
			// The product filter is added only for a non-blank productId; otherwise comments are
			// requested without it.
			NameValueCollection queryParams = new NameValueCollection()
			{
				{ nameof(page), page.ToString() },
				{ nameof(itemsPerPage), itemsPerPage.ToString() },
			};

			if (!string.IsNullOrWhiteSpace(productId))
				queryParams["product"] = productId;

			var builder = new UriBuilder("https://shop.example/_common/comments")
			{
				Query = queryParams.ToQuery()
			};

			// The list is read through DeserializeHydraMember rather than the default
			// deserializer.
			var commentsResponse = await _baseAPI.SendAsync<List<Comment>>(
				url: builder.ToString(),
				deserializeFunc: _baseAPI.DeserializeHydraMember<List<Comment>>,
				cancellationToken: cancellationToken);

			if (!commentsResponse.Succeed)
				throw new ResponseException(commentsResponse);

			return commentsResponse.ResponseObject;
		}

		public async Task SendCommentAsync(
			string message,
			string productId = default,
			string parentId = default,
			List<string> photos = null,
			CancellationToken cancellationToken = default)
		{
			var url = "https://shop.example/_common/comments";

			var userResult = await _profileService.GetCurrentUserAsync();

			// Missing parent and product ids are sent as empty strings rather than null.
			var commentToSend = new CommentNewDto
			{
				Content = message,
				Parent = parentId ?? "",
				Product = productId ?? "",
				User = userResult.Id,
				Name = userResult.FirstName
			};

			var commentResponse = await _baseAPI.SendAsync<BaseHydraModel>(
				url,
				RequestMethodType.POST,
				commentToSend,
				cancellationToken: cancellationToken);

			if (!commentResponse.Succeed)
				throw new ResponseException(commentResponse);

			var commentId = commentResponse.ResponseObject.Id;

			// The comment is already saved when the upload runs, so a failed upload throws after
			// the comment exists without its photos.
			if (photos?.Any() == true)
			{
				url = $"https://shop.example/_common/comments/{commentId}/upload";

				var response = await _baseAPI.SendMultipartAsync<Comment>(
						url,
						photos,
						type: RequestMethodType.POST);

				if(!response.Succeed)
					throw new ResponseException(response);
			}
		}

		public async Task LikeCommentAsync(string commentId, CancellationToken cancellationToken = default)
		{
			var url = "https://shop.example/_common/comment_likes";

			// The liker is the profile's current UserId, read at call time.
			var likeDto = new LikeCommentDTO
			{
				UserId = _profileService.UserId,
				CommentId = commentId
			};

			var commentResponse = await _baseAPI.SendAsync<BaseHydraModel>(
				url,
				RequestMethodType.POST,
				likeDto,
				cancellationToken: cancellationToken);

			if (!commentResponse.Succeed)
				throw new ResponseException(commentResponse);
		}

		public async Task DeleteLikeAsync(string commentId, CancellationToken cancellationToken = default)
		{
			// Removing a like is a GET to a path ending in the comment id; no user id is sent with
			// it.
			var url = $"https://shop.example/_common/comment_likes/remove/{commentId}";

			var commentResponse = await _baseAPI.SendAsync<BaseHydraModel>(
				url,
				RequestMethodType.GET,
				cancellationToken: cancellationToken);

			if (!commentResponse.Succeed)
				throw new ResponseException(commentResponse);
		}
	}
}

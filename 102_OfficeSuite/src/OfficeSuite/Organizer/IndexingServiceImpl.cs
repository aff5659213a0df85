/*
 * Answers each indexing request by converting its HTML payload to plain text with one shared
 * HtmlTidy instance and returning an already completed task.
 */
using OfficeSuite.Organizer.Rpc.Indexing;
using OfficeSuite.Html.Tidy;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer
{
	internal class IndexingServiceImpl : IIndexingService
	{


		private HtmlTidy htmlTidy = new HtmlTidy();
		public Task<IndexingResponse> ProcessRequestAsync(IndexingRequest input)
		{
			var result = htmlTidy.HtmlToText(input.Payload);
			var response = new IndexingResponse()
			{
				Result = result,
			};
			return Task.FromResult(response);
		}
	}
}

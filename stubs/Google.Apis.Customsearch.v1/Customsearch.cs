// Stand-in for Google.Apis.Customsearch.v1 (the Custom Search JSON API client, not served here): the service, its
// cse.list request with the query parameters that 093's image search sets, and the result data it reads. The request
// goes out through the served Google.Apis request layer (API key, query string, JSON reply).
using System.Collections.Generic;
using Google.Apis.Discovery;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.Apis.Util;
using Newtonsoft.Json;

namespace Google.Apis.Customsearch.v1
{
    public class CustomsearchService : BaseClientService
    {
        public CustomsearchService(Initializer initializer) : base(initializer)
        {
            Cse = new CseResource(this);
        }

        public virtual CseResource Cse { get; }

        public override IList<string> Features => new string[0];

        public override string Name => "customsearch";

        public override string BaseUri => "https://customsearch.googleapis.com/";

        public override string BasePath => "";

        public override string BatchUri => "https://customsearch.googleapis.com/batch";

        public override string BatchPath => "batch";
    }

    public class CseResource
    {
        private readonly IClientService service;

        public CseResource(IClientService service)
        {
            this.service = service;
        }

        /// <summary>The search for <paramref name="q"/>; its other parameters are set on the request.</summary>
        public virtual ListRequest List(string q) => new ListRequest(service) { Q = q };

        public class ListRequest : ClientServiceRequest<Data.Search>
        {
            public ListRequest(IClientService service) : base(service)
            {
                InitParameters();
            }

            public enum SearchTypeEnum { [StringValue("image")] Image }

            public enum ImgSizeEnum { [StringValue("icon")] Icon, [StringValue("large")] Large, [StringValue("medium")] Medium, [StringValue("small")] Small, [StringValue("xlarge")] Xlarge }

            public enum ImgColorTypeEnum { [StringValue("color")] Color, [StringValue("gray")] Gray, [StringValue("mono")] Mono }

            /// <summary>Duplicate-content filter: Value1 turns it on.</summary>
            public enum FilterEnum { [StringValue("1")] Value1 }

            public enum SafeEnum { [StringValue("high")] High }

            [RequestParameter("q", RequestParameterType.Query)]
            public virtual string Q { get; set; }

            [RequestParameter("cx", RequestParameterType.Query)]
            public virtual string Cx { get; set; }

            [RequestParameter("searchType", RequestParameterType.Query)]
            public virtual SearchTypeEnum? SearchType { get; set; }

            [RequestParameter("imgSize", RequestParameterType.Query)]
            public virtual ImgSizeEnum? ImgSize { get; set; }

            [RequestParameter("imgColorType", RequestParameterType.Query)]
            public virtual ImgColorTypeEnum? ImgColorType { get; set; }

            [RequestParameter("dateRestrict", RequestParameterType.Query)]
            public virtual string DateRestrict { get; set; }

            [RequestParameter("rights", RequestParameterType.Query)]
            public virtual string Rights { get; set; }

            [RequestParameter("start", RequestParameterType.Query)]
            public virtual long? Start { get; set; }

            [RequestParameter("num", RequestParameterType.Query)]
            public virtual long? Num { get; set; }

            [RequestParameter("filter", RequestParameterType.Query)]
            public virtual FilterEnum? Filter { get; set; }

            [RequestParameter("safe", RequestParameterType.Query)]
            public virtual SafeEnum? Safe { get; set; }

            public override string MethodName => "list";

            public override string HttpMethod => "GET";

            public override string RestPath => "customsearch/v1";

            protected override void InitParameters()
            {
                base.InitParameters();
                foreach (string name in new[] { "q", "cx", "searchType", "imgSize", "imgColorType", "dateRestrict", "rights", "start", "num", "filter", "safe" })
                {
                    RequestParameters.Add(name, new Parameter { Name = name, IsRequired = false, ParameterType = "query" });
                }
            }
        }
    }
}

namespace Google.Apis.Customsearch.v1.Data
{
    /// <summary>One page of results.</summary>
    public class Search : IDirectResponseSchema
    {
        [JsonProperty("items")]
        public virtual IList<Result> Items { get; set; }

        public virtual string ETag { get; set; }
    }

    public class Result : IDirectResponseSchema
    {
        [JsonProperty("link")]
        public virtual string Link { get; set; }

        [JsonProperty("displayLink")]
        public virtual string DisplayLink { get; set; }

        [JsonProperty("mime")]
        public virtual string Mime { get; set; }

        [JsonProperty("image")]
        public virtual ImageData Image { get; set; }

        public virtual string ETag { get; set; }

        public class ImageData
        {
            [JsonProperty("contextLink")]
            public virtual string ContextLink { get; set; }

            [JsonProperty("thumbnailLink")]
            public virtual string ThumbnailLink { get; set; }

            [JsonProperty("width")]
            public virtual int? Width { get; set; }

            [JsonProperty("height")]
            public virtual int? Height { get; set; }
        }
    }
}

namespace QuareFen.Authorization.Responses
{
    /// <summary>
    /// Gives the loopback listener its reply page: the template filled with the success texts when
    /// the redirect brought a code, with the error texts otherwise.
    /// </summary>
    public class FormattedTemplateHttpServerResponseProvider
    {
        private readonly HttpServerResponseMessageTemplates templates;

        public FormattedTemplateHttpServerResponseProvider(HttpServerResponseMessageTemplates templates)
        {
            this.templates = templates;
        }

        public string GetResponse(bool succeeded)
        {
            return string.Format(
                templates.ReponseTemplate,
                templates.Title,
                succeeded ? templates.SuccessHeading : templates.ErrorHeading,
                succeeded ? templates.SuccessText : templates.ErrorText,
                templates.ButtonText,
                templates.ButtonProtocolUri);
        }
    }
}

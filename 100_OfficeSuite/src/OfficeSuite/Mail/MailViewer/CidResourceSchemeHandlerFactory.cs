/*
 * Supplies CefSharp with a handler for cid resource requests, tied to one viewer's message. Create
 * ignores the browser, frame, scheme and request. On each call it passes a one-element sequence
 * holding the context's current Message to the injected factory, so every request gets a fresh
 * handler.
 */
using System;
using System.Collections.Generic;
using CefSharp;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Mail.MailViewer
{
    internal class CidResourceSchemeHandlerFactory : ICidResourceSchemeHandlerFactory
    {
        private readonly MailViewerContext mailViewerContext;
        private readonly Func<IEnumerable<AccountItem>, ICidResourceHandler> cidResourceHandlerFactory;

        public CidResourceSchemeHandlerFactory(
            MailViewerContext mailViewerContext,
            Func<IEnumerable<AccountItem>, ICidResourceHandler> cidResourceHandlerFactory)
        {
            this.mailViewerContext = mailViewerContext;
            this.cidResourceHandlerFactory = cidResourceHandlerFactory;
        }

        public IResourceHandler Create(
            IBrowser browser,
            IFrame frame,
            string schemeName,
            IRequest request)
        {
            return cidResourceHandlerFactory(new[] { mailViewerContext.Message });
        }
    }
}

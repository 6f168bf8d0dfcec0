/*
 * Carries a TraceLevel alongside the usual message and inner exception, so a handler can tell how
 * severe a proxy failure is. Every constructor stores the level, and ErrorLevel returns it
 * unchanged.
 */
using System;
using System.Diagnostics;

namespace Talrotro.Api.FavoriteFieldsProxyService
{
    [Serializable]
    public class FavoriteFieldsProxyException : ApplicationException
    {
        private readonly TraceLevel _traceLevel;

        /// <summary>
        /// Without a message, the base ApplicationException supplies its default text.
        /// </summary>
        public FavoriteFieldsProxyException(TraceLevel traceLevel)
        {
            _traceLevel = traceLevel;
        }

        public FavoriteFieldsProxyException(TraceLevel traceLevel, string msg) 
            : base(msg)
        {
            _traceLevel = traceLevel;
        }

        public FavoriteFieldsProxyException(TraceLevel traceLevel, string msg, Exception ex)
            : base(msg, ex)
        {
            _traceLevel = traceLevel;
        }

        public TraceLevel ErrorLevel
        {
            get { return _traceLevel; }
        }
    }
}

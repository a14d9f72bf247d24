/*
 * Extends the base SDK API with a factory for BizTalk clients scoped to one environment and built
 * on this API instance.
 */
using System;
using Lorleno.Sdk;

namespace Lorleno.BizTalk.Agent
{
    internal class BizTalkApi : Api
    {
        public BizTalkApi(Uri uri, string token)
            : base(uri, token)
        {
        }

        public BizTalkEnvironmentApi BizTalkForEnvironment(Guid environmentId)
        {
            return new BizTalkEnvironmentApi(this, environmentId);
        }
    }
}

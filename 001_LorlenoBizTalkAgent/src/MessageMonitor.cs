/*
 * Buffers the message batches a MessageTracker raises and hands them to MonitorBase. MonitorBase
 * uses a queue capacity of 100000 and sends in batches of 500.
 */
using System;
using System.Collections.Generic;
using Lorleno.BizTalk.Agent.BizTalk;
using Lorleno.BizTalk.Agent.Common;
using Lorleno.BizTalk.Agent.Common.Containers;
using System.Linq;

namespace Lorleno.BizTalk.Agent
{
    internal class MessageMonitor : MonitorBase<BtsMessage>, IDisposable
    {
        private readonly BizTalkEnvironmentApi _api;
        private readonly MessageTracker _messageTracker;
        private const int MessageBatchSize = 1000;

        private readonly List<BtsMessage> _messages = new List<BtsMessage>();

        public MessageMonitor(BizTalkEnvironmentApi api, int iterationTime, AgentConfiguration agentConfiguration, ILogger logger) : base(iterationTime, 100000, 500)
        {
            _api = api;
            _messageTracker = new MessageTracker(MessageBatchSize, agentConfiguration, logger);
            // The handler runs whenever the tracker raises a batch, so it locks the same list that
            // Collect drains.
            _messageTracker.MessageBatchReady += (o, messages) =>
            {
                lock (_messages)
                {
                    _messages.AddRange(messages);
                }
            };

            _messageTracker.Start();
        }

        public override BtsMessage[] Collect()
        {
            lock (_messages)
            {
                var messages = _messages.ToArray();
                // Under the lock nothing can be added between the copy and the removal, so this
                // empties the list exactly.
                _messages.RemoveRange(0, messages.Length);

                return messages;
            }
        }

        public override void Send(BtsMessage[] items)
        {
            _api.Messages.Send(items);
        }

        public void Dispose()
        {
            // Stops only the tracker; the collect and send loops are stopped through
            // MonitorBase.Stop.
            _messageTracker.Stop();
        }
    }
}

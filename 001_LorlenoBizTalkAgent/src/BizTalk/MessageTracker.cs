/*
 * Polls the BAM database for tracked message rows newer than the last Id seen and raises them as
 * events in batches. Start launches the TrackerInjector before the base runner begins its
 * iterations, and Stop ends the iterations before disposing the injector. Each pass slices the
 * rows it reads into batches of _batchSize, raises each batch, then moves _lastId to the last
 * row's Id so the next pass continues after it. An exception in a pass sets _failed through
 * OnRunIterationException, and the next pass that completes logs a recovery and clears the flag.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using InoSoft.Tools;
using InoSoft.Tools.Data;
using Lorleno.BizTalk.Agent.Common;
using Lorleno.BizTalk.Agent.Common.Containers;
using Lorleno.Common;

namespace Lorleno.BizTalk.Agent.BizTalk
{
    /// <summary>
    /// Reads the messages that the tracking profiler records in the BAM database
    /// (LorlenoTrackedMessages.sql) and hands them on in batches. While it runs, a TrackerInjector
    /// keeps the profiler configured on the BizTalk host services.
    /// </summary>
    internal class MessageTracker : AsyncIterationRunner
    {
        private const string SelectNewMessages =
            "SELECT TOP (@top) * FROM LorlenoTrackedMessages WHERE Id > @lastId ORDER BY Id;";

        private readonly int _batchSize;
        private readonly AgentConfiguration _configuration;
        private readonly ILogger _logger;
        private TrackerInjector _injector;
        private SqlContext _context;
        private long _lastId;
        private bool _failed;

        public MessageTracker(int batchSize, AgentConfiguration configuration, ILogger logger)
            : base(configuration.BamIterationTime)
        {
            _batchSize = batchSize;
            _configuration = configuration;
            _logger = logger;
        }

        public event CustomEventHandler<MessageTracker, BtsMessage[]> MessageBatchReady;

        public override void Start()
        {
            _injector = new TrackerInjector(_logger, rewriteEnvironmentKey: true);
            _injector.Start();
            base.Start();
        }

        public override void Stop()
        {
            base.Stop();
            _injector?.Dispose();
            _injector = null;
        }

        /// <summary>
        /// Each pass reads the rows after the last one read, oldest first, at most
        /// InterceptorSelectTopCount of them.
        /// </summary>
        protected override void RunIteration()
        {
            // The context is created on the first pass and reused afterwards, so the group's
            // connection strings are looked up only once.
            _context = _context ?? new SqlContext(BizTalkConnectionStrings.GetBizTalkConnectionStrings(_configuration.BizTalkGroupName).BamConnectionString);
            var messages = _context.Execute<BtsMessage>(SelectNewMessages,
                new SqlParameter("@top", _configuration.InterceptorSelectTopCount),
                new SqlParameter("@lastId", _lastId));

            // For example, 250 rows with a batch size of 100 give batches of 100, 100 and 50.
            for (var i = 0; i < messages.Length; i += _batchSize)
            {
                MessageBatchReady.Raise(this, messages.Skip(i).Take(_batchSize).ToArray());
            }

            if (messages.Length > 0)
            {
                // This runs only after every batch is raised. If the query throws, _lastId keeps
                // its old value and the same rows are asked for again on the next pass.
                _lastId = messages[messages.Length - 1].Id;
            }

            // Only a pass that gets this far after a failed one logs the recovery.
            if (_failed)
            {
                _failed = false;
                _logger.LogSuccess("Message tracking has recovered.");
            }
        }

        protected override void OnRunIterationException(Exception ex)
        {
            _failed = true;
            _logger.LogException("An exception occurred while reading tracked messages: {0}", ex);
        }
    }
}

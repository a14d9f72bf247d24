/*
 * Tests the batching and retry behaviour of MonitorBase through a counting subclass, and the
 * merging of performance counters that share a path. CountingMonitor's first Send throws, so the
 * batch it received must be sent again. FixedCounter returns a set value, or reports a failed read
 * when built with null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Lorleno.BizTalk.Agent;
using Lorleno.BizTalk.Agent.Performance;
using Lorleno.Common.Enums;
using Xunit;

namespace Lorleno.Tests.Agent
{
	public class MonitorAndPerformanceTests
	{
		class CountingMonitor : MonitorBase<int>
		{
			private int _next;

			public CountingMonitor() : base(20, 1000, 100) { }

			public readonly List<int[]> Attempts = new List<int[]>();

			public override int[] Collect()
			{
				// Only the first call yields items (0 to 249). Every later call returns an empty
				// array because _next is no longer 0.
				var items = Enumerable.Range(_next, _next == 0 ? 250 : 0).ToArray();
				_next += items.Length;
				return items;
			}

			public override void Send(int[] items)
			{
				lock (Attempts)
				{
					Attempts.Add(items);
					// Only the first attempt throws. It is still recorded, so the retried batch
					// shows up twice in Attempts.
					if (Attempts.Count == 1)
					{
						throw new InvalidOperationException("service unavailable");
					}
				}
			}
		}

		class FixedCounter : IResilientPerformanceCounter
		{
			private readonly float? _value;

			public FixedCounter(PerformanceCounterPath path, float? value)
			{
				Path = path;
				_value = value;
			}

			public PerformanceCounterPath Path { get; }
			public void Close() { }

			public bool NextValue(out float value)
			{
				// A null value means a failed read: value becomes 0 and NextValue returns false.
				value = _value ?? 0;
				return _value != null;
			}
		}

		[Fact]
		public void MonitorSendsInBatchesAndKeepsABatchWhoseSendThrew()
		{
			var monitor = new CountingMonitor();
			monitor.Start();
			var watch = Stopwatch.StartNew();
			int Sent()
			{
				lock (monitor.Attempts) return monitor.Attempts.Sum(a => a.Length);
			}

			// Polls for up to ten seconds until 350 items have been recorded: the 250 items plus
			// the 100 of the failed first batch.
			while (watch.Elapsed < TimeSpan.FromSeconds(10) && Sent() < 350)
			{
				Thread.Sleep(20);
			}

			monitor.Stop();
			lock (monitor.Attempts)
			{
				// 250 items in batches of 100 give 100, 100 and 50, and the first batch appears
				// twice because its first send threw. With the failed attempt skipped, the items
				// run 0 to 249 in order, so the retry was sent before the remaining batches.
				Assert.Equal(new[] { 100, 100, 100, 50 }, monitor.Attempts.Select(a => a.Length));
				Assert.Equal(monitor.Attempts[0], monitor.Attempts[1]);
				Assert.Equal(Enumerable.Range(0, 250), monitor.Attempts.Skip(1).SelectMany(a => a));
			}
		}

		/// <summary>
		/// With values 2, 5 and 1, None sums to 8, Average gives 8/3 and Maximum gives 5.
		/// </summary>
		[Theory]
		[InlineData(Aggregation.None, 8f)]
		[InlineData(Aggregation.Average, 8f / 3)]
		[InlineData(Aggregation.Maximum, 5f)]
		public void AggregateCombinesCountersOfOnePath(Aggregation aggregation, float expected)
		{
			var path = new PerformanceCounterPath("BizTalk:Message Agent", "Database size", n => n, aggregation);
			var counters = AggregateResilientPerformanceCounter.AggregateCounters(new[] { 2f, 5f, 1f }.Select(v => new FixedCounter(path, v)));

			Assert.True(Assert.Single(counters).NextValue(out var value));
			Assert.Equal(expected, value, 3);
		}

		[Fact]
		public void AggregateFailsWhenOneCounterFailsAndKeepsSingleCounters()
		{
			var path = new PerformanceCounterPath("c", "n");
			var single = new FixedCounter(new PerformanceCounterPath("c", "other"), 1);
			// The two counters on path c/n merge into one aggregate, which fails because one of
			// them returns null. The counter with a different path is passed through as the same
			// object. The constructor rejects counters of mixed paths with ArgumentException.
			var counters = AggregateResilientPerformanceCounter.AggregateCounters(new[] { new FixedCounter(path, 1), new FixedCounter(path, null), single });

			Assert.Equal(2, counters.Length);
			Assert.Same(single, counters[1]);
			Assert.False(counters[0].NextValue(out _));
			Assert.Throws<ArgumentException>(() => new AggregateResilientPerformanceCounter(new[] { single, new FixedCounter(path, 1) }));
		}

		[Fact]
		public void PathsAreEqualByCategoryCounterAndAggregation()
		{
			// Equality and hashing ignore the name function passed third, and an omitted function
			// hashes the same as null. Category, counter and aggregation do count.
			Assert.Equal(new PerformanceCounterPath("c", "n", n => n), new PerformanceCounterPath("c", "n", n => "x"));
			Assert.Equal(new PerformanceCounterPath("c", "n").GetHashCode(), new PerformanceCounterPath("c", "n", null).GetHashCode());
			Assert.NotEqual(new PerformanceCounterPath("c", "n"), new PerformanceCounterPath("c", "n", null, Aggregation.Maximum));
			Assert.NotEqual(new PerformanceCounterPath("c", "n"), new PerformanceCounterPath("c", "m"));
			// For "Host:BizTalkMsgBoxDb", the instance name is expected to be the text before the
			// colon, lower-cased.
			Assert.Equal("host", HostInstanceCounters.MessageBox.QueueLength.GetInstanceName("Host:BizTalkMsgBoxDb"));
		}
	}
}

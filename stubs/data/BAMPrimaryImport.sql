-- Stand-in data: the BAM database with the table in which the message tracking profiler records
-- the messages it intercepts (001_LorlenoBizTalkAgent/src/BizTalk/LorlenoTrackedMessages.sql).
CREATE TABLE LorlenoTrackedMessages (
  Id INTEGER PRIMARY KEY AUTOINCREMENT, MessageId TEXT NOT NULL, InterchangeId TEXT, MessageType TEXT,
  PortName TEXT, Direction INTEGER NOT NULL, HostName TEXT NOT NULL, Size INTEGER NOT NULL,
  Timestamp TEXT NOT NULL DEFAULT (datetime('now')));
INSERT INTO LorlenoTrackedMessages (MessageId, InterchangeId, MessageType, PortName, Direction, HostName, Size, Timestamp) VALUES
  ('f1e2d3c4-0006-4000-8000-000000000001', 'f1e2d3c4-0007-4000-8000-000000000001', 'http://orders.contoso.com#Order', 'OrdersIn', 1, 'BizTalkServerApplication', 2048, '2026-02-02 08:00:00'),
  ('f1e2d3c4-0006-4000-8000-000000000002', 'f1e2d3c4-0007-4000-8000-000000000001', 'http://orders.contoso.com#Order', 'OrdersOut', 2, 'BizTalkServerApplication', 2048, '2026-02-02 08:00:01'),
  ('f1e2d3c4-0006-4000-8000-000000000003', 'f1e2d3c4-0007-4000-8000-000000000002', 'http://orders.contoso.com#Order', 'OrdersSolicit', 2, 'ProcessingHost', 512, '2026-02-02 08:05:00');

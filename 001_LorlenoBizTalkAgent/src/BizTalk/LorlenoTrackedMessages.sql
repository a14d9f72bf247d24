-- The table of the group's BAM database (BAMPrimaryImport) in which the message tracking profiler,
-- loaded into the BizTalk host processes through COR_PROFILER, records each message it
-- intercepts. MessageTracker reads it in Id order.
CREATE TABLE LorlenoTrackedMessages (
    Id bigint IDENTITY(1, 1) NOT NULL PRIMARY KEY,
    MessageId uniqueidentifier NOT NULL,
    InterchangeId uniqueidentifier NULL,
    MessageType nvarchar(256) NULL,
    PortName nvarchar(256) NULL,
    Direction int NOT NULL, -- 1 received, 2 sent
    HostName nvarchar(80) NOT NULL,
    Size bigint NOT NULL,
    Timestamp datetime NOT NULL DEFAULT GETUTCDATE()
);

-- Stand-in data for the platform's customer-behaviour detectors: areas, detectors (camera sources with
-- the size of their heat-map grid), their zones (points "x,y;..." in fractions of the image) and the
-- heat-map frames, one row per grid cell with the share of time it was occupied (0..100). Sample frames:
-- every 6 hours of the week from Monday 2026-12-07, the hot spot on the left on weekdays, on the right at
-- weekends.
CREATE TABLE [CB_AREA] ([uid] uniqueidentifier PRIMARY KEY, [name] nvarchar(100));
CREATE TABLE [CB_DETECTOR] ([uid] uniqueidentifier PRIMARY KEY, [area_uid] uniqueidentifier, [name] nvarchar(100), [width] int, [height] int);
CREATE TABLE [CB_ZONE] ([uid] uniqueidentifier PRIMARY KEY, [detector_uid] uniqueidentifier, [name] nvarchar(100), [points] nvarchar(1000));
CREATE TABLE [CB_HEATMAP] ([detector_uid] uniqueidentifier, [time] datetime, [x] int, [y] int, [value] int);

INSERT INTO [CB_AREA] VALUES ('6a1f0c0e-3d2b-4c55-9a43-1f6c7b2e0a01', 'Store 1');
INSERT INTO [CB_DETECTOR] VALUES
    ('0b7d4f3a-8e21-4c6e-b1a9-5d2c3e4f5a01', '6a1f0c0e-3d2b-4c55-9a43-1f6c7b2e0a01', 'Entrance', 32, 24),
    ('0b7d4f3a-8e21-4c6e-b1a9-5d2c3e4f5a02', '6a1f0c0e-3d2b-4c55-9a43-1f6c7b2e0a01', 'Checkout', 32, 24);
INSERT INTO [CB_ZONE] VALUES
    ('c3e1a2b4-5d6f-4a7b-8c9d-0e1f2a3b4c01', '0b7d4f3a-8e21-4c6e-b1a9-5d2c3e4f5a01', 'Door', '0.1,0.2;0.45,0.2;0.45,0.8;0.1,0.8'),
    ('c3e1a2b4-5d6f-4a7b-8c9d-0e1f2a3b4c02', '0b7d4f3a-8e21-4c6e-b1a9-5d2c3e4f5a01', 'Promo stand', '0.55,0.3;0.9,0.3;0.9,0.7;0.55,0.7'),
    ('c3e1a2b4-5d6f-4a7b-8c9d-0e1f2a3b4c03', '0b7d4f3a-8e21-4c6e-b1a9-5d2c3e4f5a02', 'Till 1', '0.05,0.1;0.3,0.1;0.3,0.9;0.05,0.9'),
    ('c3e1a2b4-5d6f-4a7b-8c9d-0e1f2a3b4c04', '0b7d4f3a-8e21-4c6e-b1a9-5d2c3e4f5a02', 'Till 2', '0.7,0.1;0.95,0.1;0.95,0.9;0.7,0.9');

WITH RECURSIVE
    [cell]([i]) AS (SELECT 0 UNION ALL SELECT [i] + 1 FROM [cell] WHERE [i] < 32 * 24 - 1),
    [frame]([t]) AS (SELECT datetime('2026-12-07') UNION ALL SELECT datetime([t], '+6 hours') FROM [frame] WHERE [t] < '2026-12-13 18')
INSERT INTO [CB_HEATMAP]
SELECT [uid], [t], [x], [y], max(0, 100 - (([x] - [cx]) * ([x] - [cx]) + ([y] - 12) * ([y] - 12)) * 100 / 150)
FROM (SELECT d.[uid], [t], [i] % 32 AS [x], [i] / 32 AS [y],
             CASE WHEN strftime('%w', [t]) IN ('0', '6') THEN 24 ELSE 8 END AS [cx]
      FROM [CB_DETECTOR] d, [frame], [cell]);

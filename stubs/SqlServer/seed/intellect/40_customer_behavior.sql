-- Stand-in data of the platform's customer-behaviour detectors: camera sources (area, heat-map grid), their
-- zones (points "x,y;..." in fractions of the image) and heat-map frames, one row per grid cell (0..100):
-- every 6 hours of the week from 2026-12-07, hot on the left on weekdays, on the right at weekends.
CREATE TABLE [CB_DETECTOR] ([uid] uniqueidentifier PRIMARY KEY, [name] nvarchar(100), [area] nvarchar(100), [width] int, [height] int);
CREATE TABLE [CB_ZONE] ([uid] uniqueidentifier PRIMARY KEY, [detector_uid] uniqueidentifier, [name] nvarchar(100), [points] nvarchar(1000));
CREATE TABLE [CB_HEATMAP] ([detector_uid] uniqueidentifier, [time] datetime, [x] int, [y] int, [value] int);

INSERT INTO [CB_DETECTOR] VALUES
    ('0B7D4F3A-8E21-4C6E-B1A9-5D2C3E4F5A01', 'Entrance', 'Store 1', 32, 24),
    ('0B7D4F3A-8E21-4C6E-B1A9-5D2C3E4F5A02', 'Checkout', 'Store 1', 32, 24);
INSERT INTO [CB_ZONE] VALUES
    ('C3E1A2B4-5D6F-4A7B-8C9D-0E1F2A3B4C01', '0B7D4F3A-8E21-4C6E-B1A9-5D2C3E4F5A01', 'Door', '0.1,0.2;0.45,0.2;0.45,0.8;0.1,0.8'),
    ('C3E1A2B4-5D6F-4A7B-8C9D-0E1F2A3B4C02', '0B7D4F3A-8E21-4C6E-B1A9-5D2C3E4F5A01', 'Promo stand', '0.55,0.3;0.9,0.3;0.9,0.7;0.55,0.7'),
    ('C3E1A2B4-5D6F-4A7B-8C9D-0E1F2A3B4C03', '0B7D4F3A-8E21-4C6E-B1A9-5D2C3E4F5A02', 'Tills', '0.05,0.1;0.3,0.1;0.3,0.9;0.05,0.9');

WITH RECURSIVE
    [cell]([i]) AS (SELECT 0 UNION ALL SELECT [i] + 1 FROM [cell] WHERE [i] < 32 * 24 - 1),
    [frame]([t]) AS (SELECT datetime('2026-12-07') UNION ALL SELECT datetime([t], '+6 hours') FROM [frame] WHERE [t] < '2026-12-13 18')
INSERT INTO [CB_HEATMAP]
SELECT [uid], [t], [x], [y], max(0, 100 - (([x] - [cx]) * ([x] - [cx]) + ([y] - 12) * ([y] - 12)) * 100 / 150)
FROM (SELECT [uid], [t], [i] % 32 AS [x], [i] / 32 AS [y], CASE WHEN strftime('%w', [t]) IN ('0', '6') THEN 24 ELSE 8 END AS [cx]
      FROM [CB_DETECTOR], [frame], [cell]);

-- params: @datestart, @dateEnd, @sources_list, @step, @step_type, @threshold
-- Stand-in for the platform's queue-length report procedure: the average queue length of each detector of
-- @sources_list (ids joined by commas) per period of @step units of @step_type (1 second, 2 minute, 3 hour,
-- 4 day; else seconds) from @datestart to before @dateEnd, keeping the periods whose average reaches
-- @threshold, ordered by detector and start. Minutes is the period's length in minutes.
SELECT ObjId, DetectorName, DateStart, DateStart AS DateEnd, LengthQueue, Minutes FROM (
    SELECT q.obj_id AS ObjId, d.name AS DetectorName,
        datetime(CAST(strftime('%s', q.date) AS integer) / p.len * p.len, 'unixepoch') AS DateStart,
        CAST(round(avg(q.length)) AS integer) AS LengthQueue, p.len / 60 AS Minutes
    FROM QUEUE_LENGTH q
    JOIN (SELECT max(@step, 1) * CASE @step_type WHEN 2 THEN 60 WHEN 3 THEN 3600 WHEN 4 THEN 86400 ELSE 1 END AS len) p
    LEFT JOIN OBJ_QUEUE_DETECTOR d ON d.id = q.obj_id
    WHERE q.date >= @datestart AND q.date < @dateEnd AND instr(',' || @sources_list || ',', ',' || q.obj_id || ',') > 0
    GROUP BY q.obj_id, DateStart)
WHERE LengthQueue >= @threshold
ORDER BY ObjId, DateStart;

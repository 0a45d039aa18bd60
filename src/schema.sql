-- The tables that Recorder writes into through SqlWorker. Names are quoted because the spider quotes them.
-- A page's row is keyed by its url, which SqlReader and SqlModifier look it up by.
CREATE TABLE IF NOT EXISTS "PageInfo" (
    "url" text PRIMARY KEY,
    "savePos" text,
    "title" text,
    "updateDate" text
);

CREATE TABLE IF NOT EXISTS "LinkList" (
    "id" serial PRIMARY KEY,
    "url" text,
    "parentLink" text,
    "localPos" text
);

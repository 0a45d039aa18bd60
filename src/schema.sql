-- The tables that Recorder writes into through SqlWorker. Names are quoted because the spider quotes them.
CREATE TABLE IF NOT EXISTS "PageInfo" (
    "id" serial PRIMARY KEY,
    "url" text,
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

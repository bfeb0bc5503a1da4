-- PostgreSQL schema of the model in InsaniyatDB.edmx; safe to run again on an existing database.
CREATE SCHEMA IF NOT EXISTS dbo;
CREATE TABLE IF NOT EXISTS dbo."Admin" ("Id" serial PRIMARY KEY, "fname" text, "lname" text, "userName" text, "password" text);
CREATE TABLE IF NOT EXISTS dbo."User" ("Id" serial PRIMARY KEY, "fname" text, "lname" text, "userName" text, "password" text,
    "address" text, "phoneNo" text, "email" text);
CREATE TABLE IF NOT EXISTS dbo."FindPerson" ("Id" serial PRIMARY KEY, "name" text, "color" text, "age" text, "placeWF" text,
    "gender" text, "dateTime" timestamp, "details" text, "imageSrc" text, "UID" int REFERENCES dbo."User");
CREATE TABLE IF NOT EXISTS dbo."FindFamily" ("Id" serial PRIMARY KEY, "name" text, "color" text, "age" bytea, "placeWM" text,
    "gender" text, "dateTime" timestamp, "details" text, "imageSrc" text, "UID" int REFERENCES dbo."User");
-- The admin's password is 'admin', hashed as System.Web.Helpers.Crypto.HashPassword stores every password.
INSERT INTO dbo."Admin" ("fname", "lname", "userName", "password")
    SELECT 'Site', 'Admin', 'admin', 'AIZCY/m6rH7cvbAnsTfgLQULr+tPSh+toncG72Nb8XmGkpQaF6zaWxcxee+gPe29Ng==' WHERE NOT EXISTS (SELECT 1 FROM dbo."Admin");

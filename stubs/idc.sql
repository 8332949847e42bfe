-- The host's IDC database: only the tables and columns that the PHAT query reads.
create table INPUTS (ID_INPUT integer, SESSION_ID integer, INPUT_DESCRIPTION text);
create table COUNTERS_ULL_TIME_DATA (ID_INPUT integer, SESSION_ID integer, VALUE integer);
create table COUNTERS_STRING_TIME_DATA (ID_INPUT integer, SESSION_ID integer, VALUE text);

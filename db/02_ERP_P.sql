CREATE DATABASE ERP_P
GO
USE ERP_P
GO
CREATE TABLE BackLog (
	BackLogId varchar(50) NOT NULL PRIMARY KEY,
	FactId varchar(50),
	mid varchar(50),
	uid varchar(50),
	LogDesc varchar(500),
	CDt datetime,
	LocId varchar(50),
	xmlDs varchar(max),
	EDT datetime,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO

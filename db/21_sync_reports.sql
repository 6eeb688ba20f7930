USE ERP
GO
-- the field catalogue: every column of every table (tbltype 'U') and view ('V') of the database
CREATE VIEW fieldlist AS
SELECT sysobjects.name AS TBLNAME, syscolumns.name AS Name, sysobjects.xtype AS tbltype, CAST(NULL AS varchar(500)) AS flddesc
FROM sysobjects INNER JOIN syscolumns ON sysobjects.id = syscolumns.id
GO
-- the grid-query fields of a report: the GQField rows of the tables the report uses
CREATE PROCEDURE GetGQField @ReportId varchar(50) = NULL
AS
SELECT GQRptTbl.GQRptMastID, GQRptTbl.GQTblMastID, GQTblMast.TableName, GQTblMast.Alias, GQField.GQFieldId, GQField.FieldName,
	GQField.DisplayName, GQField.Type, GQField.ControlType, GQField.IsIdField, GQField.QueryString, GQField.IsAutoFill, GQField.GQOperatorID
FROM GQRptTbl INNER JOIN GQTblMast ON GQRptTbl.GQTblMastID = GQTblMast.GQTblMastID AND GQTblMast.R = 0 AND GQTblMast.T = 0
	INNER JOIN GQField ON GQTblMast.GQTblMastID = GQField.GQTblMastID AND GQField.R = 0
WHERE GQRptTbl.GQRptMastID = @ReportId AND GQRptTbl.R = 0 AND GQRptTbl.T = 0
ORDER BY GQTblMast.TableName, GQField.DisplayName
GO
-- the grid-query operators (#Opt1/#Opt2 are the ones offered for id fields)
INSERT INTO GQOperator (GQOperatorId, OperatorSymbol, OperatorName) VALUES ('#Opt1', '=', 'Equal To')
INSERT INTO GQOperator (GQOperatorId, OperatorSymbol, OperatorName) VALUES ('#Opt2', '<>', 'Not Equal To')
INSERT INTO GQOperator (GQOperatorId, OperatorSymbol, OperatorName) VALUES ('#Opt3', '>', 'Greater Than')
INSERT INTO GQOperator (GQOperatorId, OperatorSymbol, OperatorName) VALUES ('#Opt4', '>=', 'Greater Than Or Equal To')
INSERT INTO GQOperator (GQOperatorId, OperatorSymbol, OperatorName) VALUES ('#Opt5', '<', 'Less Than')
INSERT INTO GQOperator (GQOperatorId, OperatorSymbol, OperatorName) VALUES ('#Opt6', '<=', 'Less Than Or Equal To')
INSERT INTO GQOperator (GQOperatorId, OperatorSymbol, OperatorName) VALUES ('#Opt7', 'LIKE', 'Like')
GO

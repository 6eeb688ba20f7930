USE ERP
GO
-- The activities a head office or branch location takes (LocSec.AcActId '#HOAC' / '#BRDIV').
CREATE VIEW AcHoBrAct AS
SELECT AcActId, name AS Name FROM AcAct WHERE AcActId IN ('#HOAC', '#BRDIV') AND R = 0 AND T = 0
GO
CREATE VIEW PinMastView AS
SELECT PinMastId AS PinMastID, PinCode, Post, PostK, DistrictId AS DistrictID, TNo AS TNO, T FROM PinMast WHERE R = 0
GO
-- The number series that use a mask: the mask's detail lines, named by their series.
CREATE VIEW NoMaskDependency AS
SELECT nomaskDet.NomaskID AS NoMaskId, nomaskDet.NoMastId, NoMast.Abrv AS Name
FROM nomaskDet LEFT OUTER JOIN NoMast ON NoMast.NoMastId = nomaskDet.NoMastId AND NoMast.R = 0
WHERE nomaskDet.R = 0 AND nomaskDet.T = 0
GO
INSERT INTO AcAct (AcActId, AcSuperId, name, Type, R, T) VALUES ('#ACACTGENERAL', NULL, 'General', 2, 0, 0)
INSERT INTO AcAct (AcActId, AcSuperId, name, Type, R, T) VALUES ('#HOAC', NULL, 'Head Office', 2, 0, 0)
INSERT INTO AcAct (AcActId, AcSuperId, name, Type, R, T) VALUES ('#BRDIV', NULL, 'Branch Division', 2, 0, 0)
GO

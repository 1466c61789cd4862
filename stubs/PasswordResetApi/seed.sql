-- The stand-in's data: the plainest tables its routes need, and a few rows.
CREATE TABLE Domains (DomainName TEXT PRIMARY KEY, Path TEXT, MinPasswordLength INTEGER);
CREATE TABLE Policies (PolicyID INTEGER PRIMARY KEY, TempPinLength INTEGER, ExpiryMinutes INTEGER);
CREATE TABLE Users (UserID TEXT PRIMARY KEY, UserPrincipalName TEXT, SID TEXT, Password TEXT, Locked INTEGER, DomainName TEXT, PolicyID INTEGER);
CREATE TABLE SystemSettings (SettingName TEXT, SettingValue TEXT);
CREATE TABLE PrivilegedAccounts (UserID TEXT);
CREATE TABLE BadPasswords (Password TEXT);
CREATE TABLE Questions (QuestionID INTEGER PRIMARY KEY, Question TEXT);
CREATE TABLE DuoDevices (DeviceID TEXT, UserID TEXT, Name TEXT, Txn TEXT, Passcode TEXT);
CREATE TABLE Enrollment (UserID TEXT PRIMARY KEY, UserPrincipalName TEXT, PINNumber TEXT, GoogleTFSecretKey TEXT, OTPSecretKey TEXT,
    TempEmailAddress TEXT, OTPType TEXT, TOTPTimeStep INTEGER, TOTPClockDrift INTEGER, HOTPUserCounter INTEGER, HOTPOTPDigits INTEGER,
    Question1ID INTEGER, Answer1 TEXT, Question2ID INTEGER, Answer2 TEXT, Question3ID INTEGER, Answer3 TEXT, TempPin TEXT, TempPinExpiry TEXT);
CREATE TABLE Audit (AuditString TEXT, AuditActivity TEXT, UserID TEXT, FirstName TEXT, Surname TEXT, AuditDate TEXT);

INSERT INTO Domains VALUES ('CORP', 'LDAP://DC=corp,DC=example,DC=com', 8), ('LAB', 'LDAP://DC=lab,DC=example,DC=com', 12);
INSERT INTO Policies VALUES (1, 6, 15), (2, 8, 5), (3, 4, 0);
INSERT INTO Users VALUES ('jdoe', 'jdoe@corp.example.com', 'S-1-5-21-1001', 'Summer&2026', 0, 'CORP', 1),
    ('asmith', 'asmith@corp.example.com', 'S-1-5-21-1002', 'Winter!2026', 1, 'CORP', 2),
    ('mlee', 'mlee@lab.example.com', 'S-1-5-21-1003', 'Autumn!2026', 0, 'LAB', 1);
INSERT INTO SystemSettings VALUES ('SiteName', 'Password reset'), ('MaxAttempts', '5');
INSERT INTO PrivilegedAccounts VALUES ('administrator'), ('asmith');
INSERT INTO BadPasswords VALUES ('Password123'), ('Welcome2026');
INSERT INTO Questions VALUES (1, 'Name of your first pet?'), (2, 'City you were born in?'), (3, 'Your first school?');
INSERT INTO DuoDevices (DeviceID, UserID, Name) VALUES ('DP1001', 'jdoe', 'Phone of jdoe'), ('DP1003', 'mlee', 'Phone of mlee');
INSERT INTO Enrollment (UserID, UserPrincipalName) VALUES ('jdoe', 'jdoe@corp.example.com');

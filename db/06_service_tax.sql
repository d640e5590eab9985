-- Service-tax setups of a company's segment and charge group, and the log of their earlier versions.

create table Config_ServTax (
    ServTax_ID serial primary key,
    ServTax_CompanyID varchar(10),
    ServTax_ExchangeSegmentID varchar(10),
    ServTax_ChargeGroupID varchar(10),
    ServTax_DateFrom timestamp,
    ServTax_DateTo timestamp,
    ServTax_Rate numeric(18, 6),
    ServTax_EduCess numeric(18, 6),
    ServTax_HgrEduCess numeric(18, 6),
    ServTax_ChargeTo varchar(10),
    ServTax_GnAcCodeRealised varchar(20),
    ServTax_SbAcCodeRealised varchar(20),
    ServTax_GnAcCodeUnRealised varchar(20),
    ServTax_SbAcCodeUnRealised varchar(20),
    ServTax_CreateUser int,
    ServTax_CreateDateTime timestamp,
    ServTax_ModifyUser varchar(10),
    ServTax_ModifyDateTime varchar(30),
    ServTax_SBC numeric(18, 6),
    ServTax_KKC numeric(18, 6)
);

create table Config_ServTax_Log (like Config_ServTax);
alter table Config_ServTax_Log add ServTax_status varchar(1);

-- Main accounts of the ledger; a Custom sub-ledger type means the account keeps its own sub-accounts.
create table Master_MainAccount (
    MainAccount_AccountCode varchar(20) primary key,
    MainAccount_Name varchar(100),
    MainAccount_SubLedgerType varchar(20)
);
create table Master_SubAccount (
    SubAccount_Code varchar(20),
    SubAccount_Name varchar(100),
    SubAccount_MainAcReferenceID varchar(20)
);

-- Adds a service-tax setup: a company's segment and charge group, the date it applies from, its rates, whom it is
-- charged to and its realised and unrealised accounts and sub-accounts.
create function TaxInsert(servtax_companyid varchar, servtax_exchangesegmentid varchar, servtax_chargegroupid varchar,
    servtax_rate numeric, servtax_educess numeric, servtax_hgreducess numeric, servtax_chargeto varchar,
    servtax_gnaccoderealised varchar, servtax_datefrom timestamp, servtax_gnaccodeunrealised varchar,
    servtax_sbaccodeunrealised varchar, servtax_sbaccoderealised varchar, servtax_createuser int,
    servtax_createdatetime timestamp, servtax_modifyuser int, swaccbharat_rate numeric, kisanbharat_rate numeric)
returns void language sql as $$
    insert into Config_ServTax (ServTax_CompanyID, ServTax_ExchangeSegmentID, ServTax_ChargeGroupID, ServTax_DateFrom,
        ServTax_Rate, ServTax_EduCess, ServTax_HgrEduCess, ServTax_ChargeTo, ServTax_GnAcCodeRealised,
        ServTax_SbAcCodeRealised, ServTax_GnAcCodeUnRealised, ServTax_SbAcCodeUnRealised, ServTax_CreateUser,
        ServTax_CreateDateTime, ServTax_ModifyUser, ServTax_SBC, ServTax_KKC)
    values (servtax_companyid, servtax_exchangesegmentid, servtax_chargegroupid, servtax_datefrom, servtax_rate,
        servtax_educess, servtax_hgreducess, servtax_chargeto, servtax_gnaccoderealised, servtax_sbaccoderealised,
        servtax_gnaccodeunrealised, servtax_sbaccodeunrealised, servtax_createuser, servtax_createdatetime,
        nullif(servtax_modifyuser, 0), swaccbharat_rate, kisanbharat_rate)
$$;

insert into Master_MainAccount values
    ('SYSTM00001', 'Service Tax Payable', 'None'),
    ('SYSTM00002', 'Service Tax Receivable', 'Custom'),
    ('SYSTM00003', 'Service Tax Suspense', 'Custom');
insert into Master_SubAccount values
    ('STR01', 'Receivable - Mumbai', 'SYSTM00002'), ('STR02', 'Receivable - Delhi', 'SYSTM00002'),
    ('STS01', 'Suspense - Clients', 'SYSTM00003');
insert into tbl_master_companyDp values ('COR0000001', 'IN301234');

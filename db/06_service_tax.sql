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

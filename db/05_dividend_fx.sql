-- Dividend rates of underlying assets and FX conversion premium rates.

create table Trans_DividendRates (
    DividendRates_ID serial primary key,
    DividendRates_AssetID int,
    DividendRates_ExDate timestamp,
    DividendRates_Rate numeric(18, 6),
    DividendRates_CreateTime timestamp,
    DividendRates_CreateUser int
);

create table Trans_FxPremium (
    FxPremium_ID serial primary key,
    FxPremium_CurFrom int,
    FxPremium_CurTo int,
    FxPremium_DateFrom timestamp,
    FxPremium_ProfitRate numeric(18, 6),
    FxPremium_LossRate numeric(18, 6),
    FxPremium_CreateUser int,
    FxPremium_CreateDateTime timestamp,
    FxPremium_ModifyUser int,
    FxPremium_ModifyDateTime timestamp
);

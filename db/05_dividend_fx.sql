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


-- FX conversion premium rates by Action: Insert adds a rate of a currency pair from a date (the Insert_ values),
-- Edit sets the profit and loss rates of the pair at that date (the Update_ values), Delete removes the pair's
-- rate at that date (the Delete_ values).
create function InsertFetchUpDel_FXCoversionPremiumRate(action varchar,
    insert_ratedate timestamp = null, insert_fromcurrency int = null, insert_tocurrency int = null,
    insert_createuser int = null, insert_createdatetime timestamp = null, insert_profitrate numeric = null,
    insert_lossrate numeric = null, update_ratedate timestamp = null, update_fromcurrency int = null,
    update_tocurrency int = null, update_modifyuser int = null, update_modifydatetime timestamp = null,
    update_profitrate numeric = null, update_lossrate numeric = null, delete_ratedate timestamp = null,
    delete_fromcurrency int = null, delete_tocurrency int = null) returns void language sql as $$
    insert into Trans_FxPremium (FxPremium_CurFrom, FxPremium_CurTo, FxPremium_DateFrom, FxPremium_ProfitRate,
        FxPremium_LossRate, FxPremium_CreateUser, FxPremium_CreateDateTime)
    select insert_fromcurrency, insert_tocurrency, insert_ratedate, insert_profitrate, insert_lossrate,
        insert_createuser, insert_createdatetime where action = 'Insert';
    update Trans_FxPremium set FxPremium_ProfitRate = update_profitrate, FxPremium_LossRate = update_lossrate,
        FxPremium_ModifyUser = update_modifyuser, FxPremium_ModifyDateTime = update_modifydatetime
    where action = 'Edit' and FxPremium_DateFrom = update_ratedate and FxPremium_CurFrom = update_fromcurrency
        and FxPremium_CurTo = update_tocurrency;
    delete from Trans_FxPremium where action = 'Delete' and FxPremium_DateFrom = delete_ratedate
        and FxPremium_CurFrom = delete_fromcurrency and FxPremium_CurTo = delete_tocurrency;
$$;

-- A rate of each kind, so that the start page offers one to edit.
insert into Trans_DividendRates (DividendRates_AssetID, DividendRates_ExDate, DividendRates_Rate, DividendRates_CreateTime, DividendRates_CreateUser)
    values (1, '2026-04-01', 12.5, '2026-04-01', 1);
insert into Trans_FxPremium (FxPremium_CurFrom, FxPremium_CurTo, FxPremium_DateFrom, FxPremium_ProfitRate, FxPremium_LossRate,
    FxPremium_CreateUser, FxPremium_CreateDateTime) values (2, 1, '2026-04-01', 0.25, 0.35, 1, '2026-04-01');

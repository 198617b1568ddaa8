// The framework's billing manager, closed over the game's item, apply-task and receipt classes.
global using BillingManager = kairo.unity.util.BillingManager<system.billing.ui.BillingItem, system.billing.ui.ApplyTask, system.billing.ui.Receipt>;

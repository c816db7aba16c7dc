-- The dialogue database's starting values, as the Dialogue System puts them in its Lua tables
-- Variable, Item, Actor and Quest when a game starts. The dialogue stand-in runs this file over
-- empty tables at start and before it applies a saved slot. Keys use "_" for spaces and hyphens.
-- A quest's State is one of "unassigned", "active", "success", "failure", "abandoned",
-- "grantable", "returnToNPC".

-- Story progress (DayManager).
Variable["ZALBERIO_CurrentDay"] = "1.1"
Variable["ZALBERIO_CurrentDayDisplay"] = 0
Variable["DayItem_WorldControl"] = ""

-- Doors: keycard doors are locked while this is false.
Variable["Global/Doors"] = false

-- Day 1.1 and 1.2: who the player has spoken to.
Variable["A1/D1/SpokenToBunk"] = false
Variable["A1/D1/SpokenToCouple"] = false
Variable["A1/D2/SpokenToBunk"] = false
Variable["A1/D2/SpokenToCouple"] = false

-- Day 2.4: the ledger.
Variable["A2/D4/OnHarold"] = false
Variable["A2/D4/OnBetty"] = false
Variable["A2/D4/OnBunk"] = false
Variable["A2/D4/OnSylvia"] = false
Variable["A2/D4/HaroldCount"] = 0
Variable["A2/D4/BettyCount"] = 0
Variable["A2/D4/BunkCount"] = 0
Variable["A2/D4/SylviaCount"] = 0

-- Days 3.4 and 4.3.
Variable["A3/D4/BehindBar"] = false
Variable["A4/D3/GhostLine"] = 0

-- Ecosystem push/pull score.
Variable["Ecosystem_Push"] = 0
Variable["Ecosystem_Pull"] = 0

-- Quests.
Quest["A2/D2/BunkScrewdriver"] = { Name = "A2/D2/BunkScrewdriver", State = "unassigned" }
Quest["A3/D2/BunkParty1"] = { Name = "A3/D2/BunkParty1", State = "unassigned" }
Quest["A3/D2/BunkParty2"] = { Name = "A3/D2/BunkParty2", State = "unassigned" }
Quest["A3/D2/HaroldWantsBetty"] = { Name = "A3/D2/HaroldWantsBetty", State = "unassigned" }
Quest["A3/D3/HaroldSauna"] = { Name = "A3/D3/HaroldSauna", State = "unassigned" }
Quest["A3/D4/BunkLiquor"] = { Name = "A3/D4/BunkLiquor", State = "unassigned" }
Quest["A3/D4/SylviaKeycard"] = { Name = "A3/D4/SylviaKeycard", State = "unassigned" }
Quest["A3/D5/BunkMixResults"] = { Name = "A3/D5/BunkMixResults", State = "unassigned" }
Quest["A3/D5/BettyMixResults"] = { Name = "A3/D5/BettyMixResults", State = "unassigned" }
Quest["A3/D5/SylviaMixResults"] = { Name = "A3/D5/SylviaMixResults", State = "unassigned" }
Quest["A4/D1/EnterGovernor"] = { Name = "A4/D1/EnterGovernor", State = "unassigned" }
Quest["A4/D1/TalkOutsideGovernor"] = { Name = "A4/D1/TalkOutsideGovernor", State = "unassigned" }

-- Names held in inspector fields: the scenes give an unset name its field's name, so these are
-- the variables, items and quests the code reads through those fields before writing them.
Variable["_bunkDisengagedVar"] = false
Variable["_bunkDrinkCountVar"] = 0
Variable["_luggageCheckCountVariable"] = 0
Variable["_variable"] = ""
Item["_keyInventoryItemVariable"] = { Name = "_keyInventoryItemVariable", Is_Collected = false, Is_Consumed = false }
Quest["_haroldQuest"] = { Name = "_haroldQuest", State = "unassigned" }
Quest["_liquorQuest"] = { Name = "_liquorQuest", State = "unassigned" }
Quest["_pestQuest"] = { Name = "_pestQuest", State = "unassigned" }

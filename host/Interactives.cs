// The interactives the days have the player use, laid out as the scene files would hold them: each of
// the class its field's name shows, on a spot of its own beside a place the console moves the player to
// (the README lists them), with its description key, its hidden items and its events joined to the day.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using AM.DaySystem;
using AM.Interactives;
using Ingredient = AM.Interactives.Interactive_Drinkmixing.Ingredient;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>Before the fill: the objects of the days' interactives, placed; returns what the scene does after the fill.</summary>
        static Action BuildInteractives(DayManager manager)
        {
            DayA2D2 day22 = manager.GetComponent<DayA2D2>();
            DayA2D4 day24 = manager.GetComponent<DayA2D4>();
            DayA3D2 day32 = manager.GetComponent<DayA3D2>();
            DayA3D3 day33 = manager.GetComponent<DayA3D3>();
            DayA3D4 day34 = manager.GetComponent<DayA3D4>();
            DayA3D5 day35 = manager.GetComponent<DayA3D5>();
            DayA4D1 day41 = manager.GetComponent<DayA4D1>();
            DayA4D3 day43 = manager.GetComponent<DayA4D3>();

            // The lobby's wall map, the one every day's _map names.
            InteractiveMap map = Stand<InteractiveMap>(Make("Wall Map"), manager._lobbyLocation, 0, InteractiveItem.Map);
            map._moveAnim = AnimationCurve.Linear(0, 0, 1, 1);
            map._cameraTarget = View("Map View", map.transform, new Vector3(0, 0, 0.8f), 180);
            map._cameraTargetReverse = View("Map View Reverse", map.transform, new Vector3(0, 0, -0.8f), 0);

            // The concierge's ledger: each day's own ahead, the guests' of day 2.4 to the right.
            foreach (Day day in manager.GetComponents<Day>())
            {
                FieldInfo ledger = day.GetType().GetField("_ledger");
                if (ledger != null)
                    ledger.SetValue(day, Stand<LedgerInteractive>(Make<DayItem>("Ledger " + day.dayID).gameObject, manager._conciergeLocation, 0, InteractiveItem.Ledger).GetComponent<DayItem>());
            }
            LedgerInteractive Ledger(string guest) => Stand<LedgerInteractive>(Make(guest + "'s Ledger"), manager._conciergeLocation, 2, InteractiveItem.Ledger);
            (day24._haroldLedgerInteractive, day24._bettyLedgerInteractive, day24._bunkLedgerInteractive, day24._sylviaLedgerInteractive) =
                (Ledger("Harold"), Ledger("Betty"), Ledger("Bunk"), Ledger("Sylvia"));
            // Day 2.4's keycard waits hidden at the desk until Sylvia's revolver is picked up.
            Interactive_RSPickup keycard = Stand<Interactive_RSPickup>(Make("Keycard 2.4", null, false), manager._conciergeLocation, 6, InteractiveItem.Keycard);
            day24._keycard = keycard;

            // The bar: the two mixing stations, and Bunk's drink of days 3.4 and 3.5.
            day32._mixingSetpieceInteractive = Stand<Interactive_Drinkmixing>((day32._mixingSetpeice = Make<DayItem>("Mixing Station 3.2")).gameObject, manager._barLocation, 0, InteractiveItem.DrinkMixing);
            day32._mixingSetpieceInteractive._isAct3D2 = true;
            // The guests' flags of day 3.5 are set by its Prime steps.
            day35._drinkMixingInteractive = Stand<Interactive_Drinkmixing>(Make("Mixing Station 3.5"), manager._barLocation, 2, InteractiveItem.DrinkMixing);
            day35._drinkMixingInteractive._isAct3D5 = true;
            Interactive_BunkDrink drink34 = Stand<Interactive_BunkDrink>((day34._bunkDrink = Make<DayItem>("Bunk's Drink 3.4")).gameObject, manager._barLocation, 6, InteractiveItem.BunkDrink);
            Interactive_BunkDrink drink35 = Stand<Interactive_BunkDrink>((day35._bunkDrink = Make<DayItem>("Bunk's Drink 3.5")).gameObject, manager._barLocation, 4, InteractiveItem.BunkDrink);
            day35._bunkDrinkInteractive = drink35;

            // The pool: the filter of day 3.2 and the towels of day 3.4.
            Interactive_SetpiecePoolFilterA3D2 filter = Stand<Interactive_SetpiecePoolFilterA3D2>((day32._poolFilter = Make<DayItem>("Pool Filter")).gameObject, manager._poolLocation, 0, InteractiveItem.PoolFilter);
            day32._poolFilterInteractive = filter;
            day34._towel1Interactive = Stand<Interactive_RSPickup>((day34._towel1 = Make<DayItem>("Towel 1")).gameObject, manager._poolLocation, 2, InteractiveItem.Towel);
            day34._towel2Interactive = Stand<Interactive_RSPickup>((day34._towel2 = Make<DayItem>("Towel 2")).gameObject, manager._poolLocation, 6, InteractiveItem.Towel);

            // The villas: the boiler of day 3.3, the governor's door and Harold of day 4.1.
            Interactive_BoilerPanel boiler = day33._boilerInteractive = Stand<Interactive_BoilerPanel>(Make("Boiler Panel"), manager._villasLocation, 0, InteractiveItem.BoilerPanel);
            Behaviour_Event governorOpens = Stand<Interactive_GovernorDoor>((day41._governorDoor = Make<DayItem>("Governor's Door")).gameObject, manager._villasLocation, 2, InteractiveItem.GovernorDoor)
                .gameObject.AddComponent<Behaviour_Event>();
            Stand<Interactive_DeadHarold>((day41._deadHarold = Make<DayItem>("Dead Harold")).gameObject, manager._villasLocation, 6, InteractiveItem.DeadHarold);

            // The boardwalk: day 2.2's toolbox and backdoor set piece, and the carpark's keycard door with its
            // screwdriver panel below the reader.
            Interactive_RSToolbox toolbox = Stand<Interactive_RSToolbox>((day22._toolBox = Make<DayItem>("Toolbox")).gameObject, manager._boardwalkLocation, 0, InteractiveItem.Toolbox);
            Interactive_SetpieceDoorA2D2 setpiece = Stand<Interactive_SetpieceDoorA2D2>((day22._carparkDoorsSetpiece = Make<DayItem>("Carpark Doors Set Piece")).gameObject, manager._boardwalkLocation, 2, InteractiveItem.None);
            Interactive_RSKeycardDoor door = Stand<Interactive_RSKeycardDoor>(Make("Carpark Keycard Door"), manager._boardwalkLocation, 6, InteractiveItem.KeycardDoor);
            Interactive_RSKeycardDoorScrewdriver screwdriver = Stand<Interactive_RSKeycardDoorScrewdriver>(Make("Screwdriver Panel"), manager._boardwalkLocation, 6, InteractiveItem.ScrewdriverDoor);
            screwdriver.transform.position += Vector3.down;
            door._screwdriverDoorInteractive = screwdriver;
            day24._carparkSetpieceInteractives = new[] { door };
            // Each card reader of the backdoor holds its door's animation, which starts when the day switches the reader on.
            foreach (string reader in new[] { "LL1", "LR2", "RL3", "RR4" })
                typeof(DayA2D2).GetField("_animator" + reader).SetValue(day22, Make("Reader " + reader, null, false).AddComponent<Animator>());
            (day22._readerLL1, day22._readerLR2, day22._readerRL3, day22._readerRR4) =
                (day22._animatorLL1.gameObject, day22._animatorLR2.gameObject, day22._animatorRL3.gameObject, day22._animatorRR4.gameObject);

            // The elevator of day 4.3: a panel at its top, the terrace, and at its bottom, the courtyard.
            Interactive_RSElevatorPanel top = Panel(day43._elevatorTopPanel = Make<DayItem>("Elevator Top Panel"), manager._terraceLocation, "Press Down");
            Interactive_RSElevatorPanel bottom = Panel(day43._elevatorBottomPanel = Make<DayItem>("Elevator Bottom Panel"), manager._courtyardLocation, "Press Up");

            // Day 3.5's fetch items, at the places the day takes the player to fetch them.
            (string name, string field, InteractiveItem item, string place, int side)[] fetches =
            {
                ("Whiskey", "_fetch1WhiskeyInteractive", InteractiveItem.Whiskey, "Bar", 1), ("Keycard", "_feth2KeycardInteractive", InteractiveItem.Keycard, "Lobby", 2),
                ("Manuscript", "_fetch3ManuscriptInteractive", InteractiveItem.Manuscript, "Pool", 4), ("Bucket", "_fetch4BucketInteractive", InteractiveItem.Bucket, "Bar", 3),
                ("Package", "_fetch5PackageInteractive", InteractiveItem.Package, "Lobby", 6), ("Keys", "_fetch6KeysInteractive", InteractiveItem.Keys, "Bar", 5),
            };
            Transform Place(string place) => (Transform)typeof(DayManager).GetField("_" + place.ToLower() + "Location").GetValue(manager);
            Interactive_RSPickup[] pickups = new Interactive_RSPickup[fetches.Length];
            for (int i = 0; i < fetches.Length; i++)
            {
                DayItem fetch = Make<DayItem>("Fetch " + fetches[i].name);
                typeof(DayA3D5).GetField("_fetch" + (i + 1) + fetches[i].name).SetValue(day35, fetch);
                pickups[i] = Stand<Interactive_RSPickup>(fetch.gameObject, Place(fetches[i].place), fetches[i].side, fetches[i].item);
                typeof(DayA3D5).GetField(fetches[i].field).SetValue(day35, pickups[i]);
            }

            // After the fill: the map's places and the counters, the spots the days take the player to, what
            // waits hidden, and the events that call the days' steps.
            return () =>
            {
                // The wall map's places, each with its view: the lobby's up and down, and the pool's down, lead nowhere.
                MapItem[] places = new[] { "Lobby", "Pool", "Bar" }.Select((name, i) =>
                {
                    MapItem place = Make<MapItem>(name, map.transform);
                    place._name = name;
                    place._cameraTarget = View(name + " View", map.transform, new Vector3(0.3f * i - 0.3f, 0.2f * i, -0.4f), 0);
                    return place;
                }).ToArray();
                (places[0]._right, places[1]._left, places[1]._up, places[2]._down) = (places[1], places[0], places[2], places[1]);
                foreach (FieldInfo f in typeof(InteractiveMap).GetFields().Where(f => f.FieldType == typeof(MapItem)))
                {
                    UnityEngine.Object.DestroyImmediate(((MapItem)f.GetValue(map)).gameObject);
                    f.SetValue(map, places[0]);
                }
                Counter(day32._mixingSetpieceInteractive);
                Counter(day35._drinkMixingInteractive);

                // Day 3.2 shows its ledger when it takes the player to the concierge; day 4.3's elevator runs
                // between the terrace and the courtyard.
                day32._playerConciergeRelocate.position = manager._conciergeLocation.position;
                // Day 3.5 takes the player to each fetch item's place, whether the fetch is taken on or turned down.
                for (int i = 0; i < 5; i++)
                    foreach (string answer in new[] { "Accept", "Reject" })
                        ((Transform)typeof(DayA3D5).GetField("_fetch" + (i + 1) + answer + "Relocate" + fetches[i].place).GetValue(day35)).position = Place(fetches[i].place).position;
                day43._elevatorTopSpawn.position = manager._terraceLocation.position;
                day43._elevatorBottomSpawn.position = manager._courtyardLocation.position;

                foreach (GameObject hidden in new[] { toolbox._item.gameObject, setpiece._item.gameObject, setpiece._useActivate, door._pickupKey.gameObject,
                    door._screwdriverDoor, filter._salt.gameObject, boiler._item.gameObject, drink34._emptyGlass, drink34._fullGlass, drink35._emptyGlass, drink35._fullGlass })
                    hidden.SetActive(false);
                // The door's handle stands a step aside from its card reader; the door opens onto the carpark, not through a jump.
                door._doorInteractives[0].transform.position += door.transform.right;
                UnityEngine.Object.DestroyImmediate(door._jumpTrigger.gameObject);
                UnityEngine.Object.DestroyImmediate(screwdriver._jumpTrigger.gameObject);
                door._jumpTrigger = screwdriver._jumpTrigger = null;
                day34._bullet._interactiveItem = InteractiveItem.Bullet;

                toolbox._completeEvent.AddListener(day22.CollectToolbox);
                keycard._completeEvent.AddListener(day24.PickupKeycard);
                filter._collectEvent.AddListener(day32.FixFilter);
                boiler._pressureCompleteEvent.AddListener(day33.FixPressure);
                boiler._completeEvent.AddListener(day33.FixHeat);
                day34._towel1Interactive._completeEvent.AddListener(day34.GetTowel);
                day34._towel2Interactive._completeEvent.AddListener(day34.GetTowel);
                drink34._completeEvent.AddListener(day34.UseBottle);
                UnityEngine.Events.UnityAction[] fetchEnds = { day35.Fetch1End, day35.Fetch2End, day35.Fetch3End, day35.Fetch4End, day35.Fetch5End };
                for (int i = 0; i < fetchEnds.Length; i++)
                    pickups[i]._completeEvent.AddListener(fetchEnds[i]);
                governorOpens._activateEvent.AddListener(day41.OnOpenGovernorDoor);
                top._useEvent.AddListener(day43.GoDown);
                bottom._useEvent.AddListener(day43.GoUp);
            };
        }

        /// <summary>
        /// An interactive of that class on the object, at arm's length and eye height beside the place (side 0 ahead,
        /// then clockwise in eighths of a turn: 2 right, 4 behind, 6 left), facing it, with its collider and description key.
        /// </summary>
        static T Stand<T>(GameObject go, Transform place, int side, InteractiveItem item) where T : Interactive_OneState
        {
            go.transform.position = place.position + Quaternion.Euler(0, 45 * side, 0) * new Vector3(0, 1.8f, 1.2f);
            go.transform.rotation = Quaternion.Euler(0, 45 * side + 180, 0);
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = Vector3.one * 0.4f;
            T interactive = go.AddComponent<T>();
            interactive._collider = box;
            // A set piece without a panel has no key.
            typeof(T).GetField("_interactiveItem")?.SetValue(interactive, item);
            return interactive;
        }

        /// <summary>A camera target beside the object, turned to the given yaw.</summary>
        static Transform View(string name, Transform parent, Vector3 offset, float yaw)
        {
            Transform view = Make(name, parent).transform;
            view.position = parent.position + offset;
            view.rotation = Quaternion.Euler(0, yaw, 0);
            return view;
        }

        /// <summary>A mixing station's counter, in place of the one the fill made: glasses, liquors and mixers in rows.</summary>
        static void Counter(Interactive_Drinkmixing station)
        {
            foreach (MixingIngredient made in station._glassIngredients.Concat(station._liquorIngredients).Concat(station._flavourIngredients)
                .Concat(new[] { station._defaultGlass, station._defaultLiquor, station._defaultFlavour }))
                UnityEngine.Object.DestroyImmediate(made.gameObject);
            station._glassIngredients = Row(station.transform, 0.3f, Ingredient.Glass1, Ingredient.Glass2, Ingredient.Glass3, Ingredient.Glass4);
            station._liquorIngredients = Row(station.transform, 0.5f, Ingredient.DrinkC, Ingredient.DrinkY, Ingredient.DrinkB, Ingredient.Whiskey);
            station._flavourIngredients = Row(station.transform, 0.7f, Ingredient.Blue, Ingredient.Clear, Ingredient.Green, Ingredient.Orange, Ingredient.Yellow);
            (station._defaultGlass, station._defaultLiquor, station._defaultFlavour) = (station._glassIngredients[0], station._liquorIngredients[0], station._flavourIngredients[0]);
        }

        /// <summary>A row of bottles or glasses on the counter, linked left and right.</summary>
        static List<MixingIngredient> Row(Transform counter, float z, params Ingredient[] kinds)
        {
            List<MixingIngredient> row = kinds.Select((k, i) =>
            {
                MixingIngredient m = Make<MixingIngredient>(k.ToString(), counter);
                m.transform.localPosition = new Vector3(i * 0.2f, -0.3f, -z);
                m._selection = k;
                return m;
            }).ToList();
            for (int i = 0; i < row.Count; i++)
            {
                row[i]._leftIngredient = i > 0 ? row[i - 1] : null;
                row[i]._rightIngredient = i < row.Count - 1 ? row[i + 1] : null;
            }
            return row;
        }

        /// <summary>An elevator panel on the DayItem's object, ahead of the place, ending with its button's animation.</summary>
        static Interactive_RSElevatorPanel Panel(DayItem item, Transform place, string animation)
        {
            Interactive_RSElevatorPanel panel = Stand<Interactive_RSElevatorPanel>(item.gameObject, place, 0, InteractiveItem.ElevatorPanel);
            panel._animation = animation;
            panel._exitOnAnimation = true;
            return panel;
        }
    }
}

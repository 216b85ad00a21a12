/*
 * Adapts the narrative repository reached through ArticyWrapper to the GameData interface. It
 * loads or resets the repository, lists cases, hidden-object scenes and tasks as TaskData
 * wrappers, and marks fragments complete as the player progresses. Several queries run on a
 * thread-pool worker and hand their result back through a Deferred promise; the others run on the
 * caller's thread and return an already-resolved promise. A static constructor maps fragment types
 * to TaskData types from AssociatedArticyObjectAttribute, and generic wrapping uses that map. Case
 * order comes from a WorldMapOrderedCases fragment, falls back to a Location description, and can
 * rewrite the player's save data when a line offers alternatives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SaveData;
using Access.Interop.Lowlevel;
using ArticyEngine;
using ArticyEngine.Structures;
using TaldavexDexter;
using UnityEngine;
using Access.Interop.Native;
using Taldavex.Promise;
using UI;

public class ArticyData : GameData
{
    /// <summary>
    /// Filled once by the static constructor. Keys are fragment runtime types and values are the
    /// TaskData subclasses built from them. Add throws on a duplicate key, so if two TaskData
    /// classes name the same associated type, type initialization fails.
    /// </summary>
    private static Dictionary<Type, Type> ArticyObjectTypeToTaskDataType;
    /// <summary>
    /// Returned by GetCasePosition when no Spot is named after the case number. As a public static
    /// field, changing it affects every later lookup.
    /// </summary>
    public static Vector2 DefaultPosition = new Vector2(0, 0);
    
    public ArticyData()
    {

    }

    /// <summary>
    /// Runs once before first use of ArticyData, so the wrapper is initialized and its log
    /// callbacks go to DeferredLog before any instance method queries it.
    /// </summary>
    static ArticyData()
    {
        // The flag passed is true only when running as an iPhone player.
        ArticyWrapper.Init(Application.platform == RuntimePlatform.IPhonePlayer);
        ArticyWrapper.Log = m => DeferredLog.Log(m);
        ArticyWrapper.LogError = m => DeferredLog.LogError(m);

        ArticyObjectTypeToTaskDataType = new Dictionary<Type, Type>();
        
        // Scans only the assembly that declares ArticyData, so TaskData types in other assemblies
        // are never registered.
        var types =  typeof(ArticyData).Assembly.GetTypes();
        
        foreach (var type in types)
        {
            // Skips types not assignable to TaskData, even if they carry the attribute.
            if(typeof(TaskData).IsAssignableFrom(type) == false)
               continue;
            
            // With inherit false, attributes on a base class are not seen, so each TaskData
            // subclass needs its own attribute.
            var attributes = type.GetCustomAttributes(typeof(AssociatedArticyObjectAttribute), false);

            if (attributes != null && attributes.Length > 0)
            {
                // One TaskData type may carry several attributes, which maps several fragment
                // types to it.
                foreach (AssociatedArticyObjectAttribute associationAttribute in attributes)
                {
                    ArticyObjectTypeToTaskDataType.Add(associationAttribute.AssociatedType, type);
                }
                
            }
        }
    }

    /// <summary>
    /// Runs on the finalizer thread whenever any instance is collected, and shuts down the wrapper
    /// that every instance goes through.
    /// </summary>
    ~ArticyData()
    {
        ArticyWrapper.Shutdown();
    }

    /// <summary>
    /// Shuts down any loaded repository and loads the one at path on a worker thread. The promise
    /// resolves only after setup, so callers must wait on it before querying cases or tasks.
    /// </summary>
    public override IPromise InitCase(string path, bool loadFirstFragment = true)
    {
        var promise = new Deferred();

        // If Shutdown or SetupRepository throws, Resolve is never reached and the promise stays
        // pending.
        System.Threading.ThreadPool.QueueUserWorkItem(state =>
        {
            ArticyEngine.ArticyWrapper.Shutdown();

            ArticyEngine.ArticyWrapper.SetupRepository(path, loadFirstFragment);
            
            promise.Resolve();
        });
        
        return promise;
    }

    public override IPromise InitCase(TextAsset asset, bool loadFirstFragment = true)
    {
        // Read on the calling thread before queueing, so the worker touches only the byte array
        // and never the TextAsset.
        var rawContent = asset.bytes;
        var promise = new Deferred();

        System.Threading.ThreadPool.QueueUserWorkItem(state =>
        {
            ArticyEngine.ArticyWrapper.Shutdown();

            ArticyEngine.ArticyWrapper.SetupRepository(rawContent, loadFirstFragment);

            promise.Resolve();
        });
        
        return promise;
    }
    
    /// <summary>
    /// Only shuts the repository down and loads nothing afterwards, so another InitCase is needed
    /// before further queries.
    /// </summary>
    public override IPromise Reset()
    {
        var promise = new Deferred();

        System.Threading.ThreadPool.QueueUserWorkItem(state =>
        {
            ArticyEngine.ArticyWrapper.Shutdown();

            promise.Resolve();
        });

        return promise;
    }

    /// <summary>
    /// Lists the names of the BaseCase fragments the wrapper reports as available, in the order it
    /// returns them. No numbering or position is computed.
    /// </summary>
    public override IPromise<List<string>> GetAvailableCases()
    {
        var resultPromise = new Deferred<List<string>>();

        System.Threading.ThreadPool.QueueUserWorkItem(state =>
        {
            var casesAvailable = new List<string>();

            var fragments = ArticyWrapper.FindAvailableFragmentsOfType<BaseCase>();

            foreach (var fragment in fragments)
            {
                casesAvailable.Add(fragment.CaseName);
            }

            resultPromise.Resolve(casesAvailable);
        });

        return resultPromise;
    }

    /// <summary>
    /// Builds CaseData for every BaseCase fragment, available or not. It numbers them by the case
    /// order computed without user data, so each line with alternatives resolves to its last slug
    /// and no save data changes.
    /// </summary>
    public override IPromise<List<CaseData>> GetAllCases()
    {
        var resultPromise = new Deferred<List<CaseData>>();

        System.Threading.ThreadPool.QueueUserWorkItem(state =>
        {
            var casesAvailable = new List<CaseData>();

            var allCaseFragments = ArticyWrapper.FindFragmentsOfType<BaseCase>();
            var caseOrder = ParseCaseOrder();

            foreach (var fragment in allCaseFragments)
            {
                // A case missing from the order gets number 0 and is still listed, at the Spot
                // named "0" or at DefaultPosition.
                var index = GetCaseNumber(fragment, caseOrder);
                var position = GetCasePosition(index);

                casesAvailable.Add(new CaseData(fragment, position, index));
            }

            resultPromise.Resolve(casesAvailable);
        });

        return resultPromise;
    }

    /// <summary>
    /// Same traversal as GetAllCases, but the order is resolved against userData, which can rewrite
    /// save fields through ChooseValidCaseFromList. Cases missing from the order are dropped.
    /// </summary>
    public override IPromise<List<CaseData>> GetPlayableCasesInOrder(UserData userData)
    {
        var resultPromise = new Deferred<List<CaseData>>();
        
        System.Threading.ThreadPool.QueueUserWorkItem(state =>
        {
            var casesAvailable = new List<CaseData>();

            var allCaseFragments = ArticyWrapper.FindFragmentsOfType<BaseCase>();
            var caseOrder = ParseCaseOrder(userData);
            
            foreach (var fragment in allCaseFragments)
            {
                var index = GetCaseNumber(fragment, caseOrder);

                // GetCaseNumber gives 0 for a case missing from the order, so this keeps only
                // ordered cases.
                if (index <= 0) continue;
                
                var position = GetCasePosition(index);

                var caseData = new CaseData(fragment, position, index);
                casesAvailable.Add(caseData);
            }

            // Sorts by ascending CaseNumber, so numbers 3, 1, 2 become 1, 2, 3. Fragments sharing
            // a CaseName share a number, and List.Sort is unstable, so their relative order is
            // unspecified.
            casesAvailable.Sort((self, other) =>
            {
                if (self.CaseNumber > other.CaseNumber) return 1;
                if (self.CaseNumber == other.CaseNumber) return 0;
                return -1;
            });
            
            resultPromise.Resolve(casesAvailable);
        });

        return resultPromise;
    }

    /// <summary>
    /// Searches every Spot fragment for one whose Name equals the decimal string of caseNumber, and
    /// the first match wins. For example, case 4 matches a Spot named "4" but not one named "04".
    /// </summary>
    public override Vector2 GetCasePosition(int caseNumber)
    {
        var fragments = ArticyWrapper.FindFragmentsOfType<Spot>(false);
            
        for (int i = 0; i < fragments.Count; ++i)
        {
            var spot = fragments[i] as Spot;

            if (spot.Name == caseNumber.ToString())
            {
                return new Vector2(spot.PositionX, spot.PositionY);
            }
        }

        return DefaultPosition;   
    }

    /// <summary>
    /// Turns the zero-based index in caseOrder into a one-based case number. A name at index 0
    /// gives 1, and a missing name (FindIndex returns -1) gives 0. Only the first occurrence
    /// counts.
    /// </summary>
    private int GetCaseNumber(BaseCase baseCase, List<string> caseOrder)
    {
        int index = caseOrder.FindIndex( caseName => caseName == baseCase.CaseName );

        return index + 1;
    }

    /// <summary>
    /// Picks one slug from a semicolon-separated line of alternatives. The default is the last
    /// slug; with user data, the first slug that has saved progress wins instead. If no slug has
    /// progress, the new or unlocked state of the last such slug moves onto the chosen one.
    /// </summary>
    private string ChooseValidCaseFromList(string[] caseList, UserData userData)
    {
        // A line without ';' splits into one element and is returned here unchanged.
        var caseToSelect = caseList[caseList.Length - 1];
        if (caseList.Length == 1)
        {
            return caseToSelect;
        }

        var replaceCaseData = (SaveData.CaseData) null;
        var replaceCaseSlug = string.Empty;
        if (userData != null)
        {
            // Scans in line order. The first slug with progress is chosen, and the replacement is
            // cleared because that case's state already stands. Until then, the last slug seen
            // that is new or unlocked is remembered.
            foreach (var chapterSlug in caseList)
            {
                var caseData = userData.GetCaseData(chapterSlug);
                if (HasProgress(caseData))
                {
                    caseToSelect = chapterSlug;
                    replaceCaseData = null;
                    break;
                }

                if (caseData.IsNewCase.Value || caseData.IsUnlockedCase.Value)
                {
                    replaceCaseData = caseData;
                    replaceCaseSlug = chapterSlug;
                }
            }

            // Example: line "a;b;c", no slug has progress, b is new. caseToSelect stays c; b's
            // wall start time and its new and unlocked flags are copied to c and then cleared on
            // b. CurrentCase or LastAvailableCaseName values equal to b are redirected to c.
            if (replaceCaseData != null)
            {
                var caseToSelectData = userData.GetCaseData(caseToSelect);
                // A reference comparison. It skips the transfer when the replacement is the chosen
                // slug itself (for example, c was new), so flags are never cleared on their own
                // owner.
                if (caseToSelectData != replaceCaseData)
                {
                    caseToSelectData.CaseWallStartTime.Set(replaceCaseData.CaseWallStartTime.Value);
                    caseToSelectData.IsNewCase.Set(replaceCaseData.IsNewCase.Value);
                    caseToSelectData.IsUnlockedCase.Set(replaceCaseData.IsUnlockedCase.Value);
                    // Cleared only after the copy above, because the copy reads these values.
                    replaceCaseData.IsNewCase.Set(false);
                    replaceCaseData.IsUnlockedCase.Set(false);
                    if (userData.CurrentCase.Get() == replaceCaseSlug)
                    {
                        userData.CurrentCase.Set(caseToSelect);
                    }
                    if (userData.LastAvailableCaseName.Get() == replaceCaseSlug)
                    {
                        userData.LastAvailableCaseName.Set(caseToSelect);
                    }
                }
            }
        }

        return caseToSelect;
    }

    /// <summary>
    /// Any non-empty Progression string counts as progress, including "Completed".
    /// </summary>
    private bool HasProgress(SaveData.CaseData data)
    {
        return !string.IsNullOrEmpty(data.Progression.Get());
    }

    /// <summary>
    /// Returns one slug per line of the first WorldMapOrderedCases fragment's OrderedCases text,
    /// resolving each line through ChooseValidCaseFromList. Without such a fragment, or with empty
    /// text, it falls back to the Location-based list.
    /// </summary>
    private List<string> ParseCaseOrder(UserData userData = null)
        {
            var fragments = ArticyWrapper.FindFragmentsOfType<WorldMapOrderedCases>(false);
            // The conditions are evaluated left to right, so fragments[0] is read only when the
            // list is non-empty.
            if (fragments == null || fragments.Count == 0 || fragments[0].OrderedCases.Length <= 0)
            {
                return ParseCaseOrder_OLD();
            }
    
            var caseSets = new List<string>();
            
            // Splits only on CRLF. RemoveEmptyEntries drops blank lines so they use no case
            // number, and text with bare LF endings stays a single line.
            var allChapters = fragments[0].OrderedCases.Split(new[]{"\r\n"}, StringSplitOptions.RemoveEmptyEntries);
            foreach (var chapterSlugs in allChapters)
            {
                // userData is passed through, so merely computing the order can change save data.
                var appropeateChapter = ChooseValidCaseFromList(chapterSlugs.Split(';'), userData);
                caseSets.Add(appropeateChapter);
            }

            return caseSets;
    }

    /// <summary>
    /// Reads case slugs from the Description of the first Location fragment, one per CRLF line,
    /// with no handling of alternatives.
    /// </summary>
    private List<string> ParseCaseOrder_OLD()
    {
        var fragments = ArticyWrapper.FindFragmentsOfType<Location>(false);
        var slugList = fragments[0].Description.Split(new[] {"\r\n"}, StringSplitOptions.RemoveEmptyEntries);

        return new List<string>(slugList);
    }

    /// <summary>
    /// Runs on the calling thread and returns an already-resolved promise, unlike GetAllHO.
    /// </summary>
    public override IPromise<List<HiddenObjectSceneData>> GetAvailableHO()
    {
        var hoSceneAvailable = new List<HiddenObjectSceneData>();

        var framents = ArticyWrapper.FindAvailableHiddenObjectScenes();

        foreach (var fragment in framents)
        {
            hoSceneAvailable.Add(new HiddenObjectSceneData(fragment));
        }

        return Deferred<List<HiddenObjectSceneData>>.Success(hoSceneAvailable);
    }

    /// <summary>
    /// Wraps every BaseHiddenObjectScene fragment on a worker thread, available or not.
    /// </summary>
    public override IPromise<List<HiddenObjectSceneData>> GetAllHO()
    {

        var resultPromise = new Deferred<List<HiddenObjectSceneData>>();
        
        System.Threading.ThreadPool.QueueUserWorkItem(state =>
        {
            
            var hoSceneAvailable = new List<HiddenObjectSceneData>();

            var framents = ArticyWrapper.GetFragmentsOfType<BaseHiddenObjectScene>();

            foreach (var fragment in framents)
            {
                hoSceneAvailable.Add(new HiddenObjectSceneData(fragment));
            }

            resultPromise.Resolve(hoSceneAvailable);
        });

        return resultPromise;
    }

    /// <summary>
    /// Gathers available fragments of twelve types, in the order listed, as TaskData. It runs on
    /// the caller's thread and returns a resolved promise, and each type here has a matching branch
    /// in GetTaskDataList.
    /// </summary>
    public override IPromise<List<TaskData>> GetAllTaskDataList()
    {
        var casesAvailable = new List<TaskData>();

        casesAvailable.AddRange( GetTaskDataList<BaseCinematic>() );
        casesAvailable.AddRange( GetTaskDataList<JumpToScene>() );
        casesAvailable.AddRange( GetTaskDataList<BaseDialogue>() );
        casesAvailable.AddRange( GetTaskDataList<Minigame>() );
        casesAvailable.AddRange( GetTaskDataList<BaseTimeWall>() );
        casesAvailable.AddRange( GetTaskDataList<ExaminationDialog>() );
        casesAvailable.AddRange( GetTaskDataList<KillDialog>() );
        casesAvailable.AddRange( GetTaskDataList<ArrestDialog>() );
        casesAvailable.AddRange( GetTaskDataList<MeetingDialog>() );
        casesAvailable.AddRange( GetTaskDataList<BaseHiddenClue>() );
        casesAvailable.AddRange( GetTaskDataList<BaseStarsWall>() );
        casesAvailable.AddRange( GetTaskDataList<NextCase>() );

        return Deferred<List<TaskData>>.Success(casesAvailable);
    }

 
    /// <summary>
    /// Completes available IncludedCharacters and JumpToScene fragments once. It then completes
    /// BreakingChange fragments repeatedly, re-querying after each pass, until none is available.
    /// </summary>
    public static IPromise CompleteUnusedFragments()
    {
        var availablecharacters = ArticyWrapper.FindAvailableFragmentsOfType<IncludedCharacters>(false);
        foreach (var fragment in availablecharacters)
        {
            ArticyWrapper.CompleteFragment(fragment);
        }

        var availbleJumpScene = ArticyWrapper.FindAvailableFragmentsOfType<JumpToScene>(false);
        foreach (var jump in availbleJumpScene)
        {
            ArticyWrapper.CompleteFragment(jump);
        }

        var availableBreakingChange = ArticyWrapper.FindAvailableFragmentsOfType<BreakingChange>(false);
        // The loop ends only when a fresh query finds no BreakingChange; the save runs on that
        // final pass and only if a case is current. If none is available at the start, nothing is
        // saved.
        while (availableBreakingChange.Count > 0)
        {
            foreach (var breakingChange in availableBreakingChange)
            {
                ArticyWrapper.CompleteFragment(breakingChange);
            }
            availableBreakingChange = ArticyWrapper.FindAvailableFragmentsOfType<BreakingChange>(false);
            // Progression becomes "Completed" for a completed case and otherwise the wrapper's
            // current progression string, and then the context is saved.
            if (availableBreakingChange.Count == 0 && !string.IsNullOrEmpty(NavigationController.CurrentCase))
            {
                if (TaldavexSingleton.Context.CurrentUser.Get().GetCaseData(NavigationController.CurrentCase).IsCompleted.Get())
                {
                    TaldavexSingleton.Context.CurrentUser.Get().GetCaseData(NavigationController.CurrentCase).Progression.Set("Completed");
                }
                else
                {
                    TaldavexSingleton.Context.CurrentUser.Get().GetCaseData(NavigationController.CurrentCase).Progression.Set(ArticyWrapper.GetProgression());
                }

                TaldavexSingleton.Context.Save();
            }
        }
        return Deferred<object>.Success(null);
    }

    /// <summary>
    /// Reads T's static TemplateId field by reflection and returns the first fragment stored under
    /// that key. It returns default(T) when the key is absent or its list is empty. The stored
    /// value must be a List&lt;T&gt;, or the cast throws.
    /// </summary>
    T GetFragmentDataForType<T>(IDictionary<ushort, object> fragment)
    {
        ushort templateId = (ushort) typeof(T).GetField("TemplateId").GetValue(null);

        if (fragment.ContainsKey(templateId))
        {
            var fragmentList = (List<T>) fragment[templateId];
            if (fragmentList.Count > 0)
            {
                return fragmentList[0];
            }
        }

        return default(T);
    }

    /// <summary>
    /// Returns the first available dialogue, else the first available meeting, whose DialogType is
    /// 2, wrapped as a task. Dialogues are always checked before meetings. When the auto-complete
    /// cheat is active, that task is completed instead and the promise resolves with null, which
    /// also means nothing is to be auto-played.
    /// </summary>
    public override IPromise<TaskData> CheckForAutoPlayedFragment()
    {
        var availableDialogs = ArticyWrapper.FindAvailableFragmentsOfType<BaseDialogue>(false);
        foreach (var dialogue in availableDialogs)
        {
            if (dialogue.DialogType == 2)
            {
                if (BelsaZa.TodoModel.IsAutoCompleteCheatActive)
                {
                    GameData.Instance.CompleteTask(new DialogData(dialogue));
                    return Deferred<TaskData>.Success(null);
                }
                else
                {
                    return Deferred<TaskData>.Success(new DialogData(dialogue));
                }
            }
        }

        var availableMeetings = ArticyWrapper.FindAvailableFragmentsOfType<MeetingDialog>(false);
        foreach (var meeting in availableMeetings)
        {
            if (meeting.DialogType == 2)
            {
                if (BelsaZa.TodoModel.IsAutoCompleteCheatActive)
                {
                    GameData.Instance.CompleteTask(new MeetingDialogData(meeting));
                    return Deferred<TaskData>.Success(null);
                }
                else
                {
                    return Deferred<TaskData>.Success(new MeetingDialogData(meeting));
                }
            }
        }
        return Deferred<TaskData>.Success(null);
    }

    /// <summary>
    /// Looks up the fragment's runtime type, not T, in the attribute map and builds the mapped
    /// TaskData through its constructor that takes the fragment. It returns null for a null
    /// fragment or an unmapped type; a subclass of a mapped fragment type has no entry of its own.
    /// </summary>
    private TaskData CreateTaskDataFromFragment<T>(T fragment) where T : IArticyObject
    {

        Type r;
        if(fragment != null && ArticyObjectTypeToTaskDataType.TryGetValue(fragment.GetType(), out r))
        {
            return (TaskData)Activator.CreateInstance(r, fragment);
        }

        return null;
    }

    /// <summary>
    /// Adds at most one task per T, built from the first next fragment stored under T's TemplateId.
    /// </summary>
    private void AddNextFragmentsToTasksList<T>(IDictionary<ushort, object> nextFragments, ref List<TaskData> casesData) where T : IArticyObject
    {
        var fragment = GetFragmentDataForType<T>(nextFragments);
        var taskData = CreateTaskDataFromFragment<T>(fragment);
        if(taskData != null)
            casesData.Add(taskData);
    }

    /// <summary>
    /// For each available dialogue with DialogType 1, adds the dialogue itself and then the first
    /// next fragment of each of ten types that follows it. Dialogues of other types add nothing.
    /// </summary>
    public override List<TaskData> GetNextFragments()
    {
        var casesAvailable = new List<TaskData>();

        var currentDialog = ArticyWrapper.FindAvailableFragmentsOfType<BaseDialogue>(false);
        IDictionary<ushort, object> nextFragments = new Dictionary<ushort, object>();
        foreach (var baseDialogue in currentDialog)
        {
            if (baseDialogue.DialogType == 1)
            {
                nextFragments = ArticyWrapper.GetNextFragments(baseDialogue);
                casesAvailable.Add(new DialogData(baseDialogue));
                AddNextFragmentsToTasksList<BaseDialogue>( nextFragments, ref casesAvailable );
                AddNextFragmentsToTasksList<ExaminationDialog>( nextFragments, ref casesAvailable );
                AddNextFragmentsToTasksList<KillDialog>( nextFragments, ref casesAvailable );
                AddNextFragmentsToTasksList<ArrestDialog>( nextFragments, ref casesAvailable );
                AddNextFragmentsToTasksList<MeetingDialog>( nextFragments, ref casesAvailable );
                AddNextFragmentsToTasksList<BaseHiddenClue>( nextFragments, ref casesAvailable );
                AddNextFragmentsToTasksList<Minigame>( nextFragments, ref casesAvailable );
                AddNextFragmentsToTasksList<BaseStarsWall>( nextFragments, ref casesAvailable );
                AddNextFragmentsToTasksList<BaseTimeWall>( nextFragments, ref casesAvailable );
                AddNextFragmentsToTasksList<NextCase>( nextFragments, ref casesAvailable );
            }
        }

        return casesAvailable;
    }

    /// <summary>
    /// Chooses a branch by typeof(T). Each branch lists the available fragments of that type and
    /// wraps each in its TaskData class. A type without a branch yields an empty list.
    /// </summary>
    private List<TaskData> GetTaskDataList<T>()
    {
        var retVal = new List<TaskData>();
        if( typeof(T) == typeof(BaseDialogue) )
        {
            var fragments = ArticyWrapper.FindAvailableFragmentsOfType<BaseDialogue>(false);

            foreach( var fragment in fragments )
            {
                retVal.Add(new DialogData(fragment));
            }

            return retVal;
        }
        if( typeof(T) == typeof(BaseTimeWall) )
        {
            var fragments = ArticyWrapper.FindAvailableFragmentsOfType<BaseTimeWall>(false);

            foreach( var fragment in fragments )
            {
                retVal.Add(new TimeWallData(fragment));
            }

            return retVal;
        }
        if( typeof(T) == typeof(ExaminationDialog) )
        {
            var fragments = ArticyWrapper.FindAvailableFragmentsOfType<ExaminationDialog>(false);

            foreach( var fragment in fragments )
            {
                retVal.Add(new ExaminationData(fragment));
            }

            return retVal;
        }
        if( typeof(T) == typeof(KillDialog) )
        {
            var fragments = ArticyWrapper.FindAvailableFragmentsOfType<KillDialog>(false);

            foreach( var fragment in fragments )
            {
                retVal.Add(new KillDialogData(fragment));
            }

            return retVal;
        }
        if( typeof(T) == typeof(ArrestDialog) )
        {
            var fragments = ArticyWrapper.FindAvailableFragmentsOfType<ArrestDialog>(false);

            foreach( var fragment in fragments )
            {
                retVal.Add(new ArrestDialogData(fragment));
            }

            return retVal;
        }
        if( typeof(T) == typeof(MeetingDialog) )
        {
            var fragments = ArticyWrapper.FindAvailableFragmentsOfType<MeetingDialog>(false);

            foreach( var fragment in fragments )
            {
                retVal.Add(new MeetingDialogData(fragment));
            }

            return retVal;
        }
        if( typeof(T) == typeof(BaseHiddenClue) )
        {
            var fragments = ArticyWrapper.FindAvailableFragmentsOfType<BaseHiddenClue>(false);

            foreach( var fragment in fragments )
            {
                retVal.Add(new HiddenCluesData(fragment));
            }

            return retVal;
        }
        if( typeof(T) == typeof(BaseStarsWall) )
        {
            var fragments = ArticyWrapper.FindAvailableFragmentsOfType<BaseStarsWall>(false);

            foreach( var fragment in fragments )
            {
                retVal.Add(new StarWallData(fragment));
            }

            return retVal;
        }
        if( typeof(T) == typeof(Minigame) )
        {
            var fragments = ArticyWrapper.FindAvailableFragmentsOfType<Minigame>(false);

            foreach( var fragment in fragments )
            {
                retVal.Add(new MinigameData(fragment));
            }

            return retVal;
        }
        if( typeof(T) == typeof(BaseCinematic) )
        {
            var fragments = ArticyWrapper.FindAvailableFragmentsOfType<BaseCinematic>(false);

            foreach( var fragment in fragments )
            {
                retVal.Add(new CinematicData(fragment));
            }

            return retVal;
        }
        if( typeof(T) == typeof(JumpToScene) )
        {
            var fragments = ArticyWrapper.FindAvailableFragmentsOfType<JumpToScene>(false);

            foreach( var fragment in fragments )
            {
                retVal.Add(new JumpToSceneData(fragment));
            }

            return retVal;
        }
        if( typeof(T) == typeof(NextCase) )
        {
            var fragments = ArticyWrapper.FindAvailableFragmentsOfType<NextCase>(false);

            foreach( var fragment in fragments )
            {
                retVal.Add(new NextCaseData(fragment));
            }

            return retVal;
        }

        return retVal;
    }


    /// <summary>
    /// Takes the fragments the wrapper reaches recursively and wraps them through the attribute
    /// map. Null entries, unmapped types and HiddenObjectSceneData results are skipped.
    /// </summary>
    public override List<TaskData> GetAllTaskData()
    {
        var listOfTasks = ArticyWrapper.GetNextFragmentsRecursive();
        var tasksData = new List<TaskData>();
        
        foreach (var task in listOfTasks)
        {
            if(task == null) continue;
            
            var taskData = CreateTaskDataFromFragment(task);
            
            if(taskData != null && taskData.GetType() != typeof(HiddenObjectSceneData))
                tasksData.Add(taskData);
        }
        return tasksData;
    }

    /// <summary>
    /// Holds a DialogType 1 dialogue whose completion CompleteTask postpones until the next task
    /// that is not a hidden object.
    /// </summary>
    private DialogData mDelayedTask;
    /// <summary>
    /// Drops the postponed dialogue without completing it.
    /// </summary>
    public override void ResetDelayedTask()
    {
        mDelayedTask = null;
    }

    /// <summary>
    /// Completes the fragment behind task and saves; a null task or a MinigameLaunchTask returns
    /// without saving. A DialogType 1 dialogue is held in mDelayedTask rather than completed at
    /// once.
    /// </summary>
    public override void CompleteTask(TaskData task)
    {
        if (task != null)
        {
            if (task is MinigameLaunchTask)
            {
                return;
            }

            // Example: completing dialogue D of type 1 stores D; completing a hidden object next
            // leaves D pending; completing an examination after that completes D first, then the
            // examination.
            if (mDelayedTask != null && task.Type != TaskData.TaskType.HiddenObject)
            {
                ArticyWrapper.CompleteFragment(mDelayedTask.Dialog);
                mDelayedTask = null;
            }

            // Each case casts to the subclass matching Type, and a mismatch throws
            // InvalidCastException. Types without a case, such as HiddenObject, complete no
            // fragment but still save.
            switch (task.Type)
            {
                case TaskData.TaskType.Dialog:
                    if (((DialogData) task).Dialog.DialogType != 1)
                    {
                        ArticyWrapper.CompleteFragment(((DialogData) task).Dialog);
                    }
                    else
                    {
                        // Any dialogue already pending was completed just above, so at most one is
                        // ever held.
                        mDelayedTask = ((DialogData) task);
                    }
                    break;
                case TaskData.TaskType.MeetingDialog:
                    ArticyWrapper.CompleteFragment(((MeetingDialogData) task).Meeting);
                    break;
                case TaskData.TaskType.KillDialog:
                    ArticyWrapper.CompleteFragment(((KillDialogData) task).Kill);
                    break;
                case TaskData.TaskType.ArrestDialog:
                    ArticyWrapper.CompleteFragment(((ArrestDialogData) task).Arrest);
                    break;
                case TaskData.TaskType.HiddenClue:
                    ArticyWrapper.CompleteFragment(((HiddenCluesData) task).HiddenClue);
                    break;
                case TaskData.TaskType.Examination:
                    ArticyWrapper.CompleteFragment(((ExaminationData) task).Examination);
                    break;
                case TaskData.TaskType.Minigame:
                    ArticyWrapper.CompleteFragment(((MinigameData) task).Minigame);
                    break;
                case TaskData.TaskType.StarWall:
                    ArticyWrapper.CompleteFragment(((StarWallData) task).StarWall);
                    break;
                case TaskData.TaskType.TimeWall:
                    ArticyWrapper.CompleteFragment(((TimeWallData) task).TimeWall);
                    break;
                case TaskData.TaskType.Case:
                    ArticyWrapper.CompleteFragment(((CaseData) task).Case);
                    break;
                case TaskData.TaskType.Cinematic:
                    ArticyWrapper.CompleteFragment(((CinematicData)task).Cinematic);
                    break;
                case TaskData.TaskType.JumpToScene:
                    ArticyWrapper.CompleteFragment(((JumpToSceneData) task).Jump);
                    break;
                case TaskData.TaskType.NextCase:
                    ArticyWrapper.CompleteFragment(((NextCaseData) task).NextCaseWall);
                    break;
            }
            // Runs for every task that reaches the switch, whatever its type.
            InvestigationMenuController.SaveProgression();
            TaldavexSingleton.Context.Save();
        }
    }

    /// <summary>
    /// Pushes every next fragment from every template list onto s, so they pop in reverse of that
    /// enumeration order.
    /// </summary>
    private void PushNextFragmentsToStack(IArticyObject current, Stack<object> s)
    {
        var next = ArticyWrapper.GetNextFragments(current);
        var list = next.Values;
        foreach (System.Collections.IList values in list)
        {
            foreach (var v in values)
            {
                s.Push(v);
            }
        }
    }

    /// <summary>
    /// Depth-first walk over next fragments from breakingChange, collecting each fragment once by
    /// ObjectId. breakingLayer counts the BreakingChange fragments entered minus the Corrected ones
    /// passed, and the walk goes no further than a Corrected fragment that brings it to zero. The
    /// list is returned only when it holds at most two fragments or a fragment after that closing
    /// point is already completed; otherwise it comes back empty.
    /// </summary>
    private List<IArticyObject> FindCompletedFragmentFromBreakingPoint(BreakingChange breakingChange)
    {
        bool totalIncomplete = true;
        int breakingLayer = 0;

        var visited = new HashSet<uint>();
        var stack = new Stack<object>(); 
        var result = new List<IArticyObject>();
        stack.Push(breakingChange);
        while (stack.Count > 0)
        {
            var current = stack.Pop() as IArticyObject;
            // Keying on ObjectId keeps joins and cycles in the flow from being visited twice.
            if (visited.Contains(current.Ref.ObjectId))
            {
                continue;
            }
            visited.Add(current.Ref.ObjectId);

            result.Add(current);

            // Example: start S sets the layer to 1, then A, then Corrected C drops it to 0. The
            // walk stops past C, and since the result [S, A, C] has three entries, C's next
            // fragments are checked for completion.
            if (current is BreakingChange && (current as BreakingChange).BreakingChangeState == BreakingChangeState.Corrected)
            {
                breakingLayer--;
                // Still inside a nested BreakingChange, so the walk continues past it.
                if (breakingLayer > 0)
                {
                    PushNextFragmentsToStack(current, stack);
                    continue;
                }
                else
                {
                    // With two or fewer collected fragments the completion check is skipped and
                    // the list is kept.
                    if (result.Count > 2)
                    {
                        var next = ArticyWrapper.GetNextFragments(current);
                        var list = next.Values;
                        foreach (System.Collections.IList values in list)
                        {
                            foreach (var v in values)
                            {
                                if (ArticyWrapper.IsFragmentCompleted(v as IArticyObject))
                                {
                                    totalIncomplete = false;
                                    break;
                                }
                            }
                            if (totalIncomplete == false)
                                break;
                        }
                    }
                    continue;
                }
            }
            
            if (current is BreakingChange)
            {
                breakingLayer++;
            }

            PushNextFragmentsToStack(current, stack);
        }

        // Also clears the list when no closing Corrected point was reached, since totalIncomplete
        // then stays true.
        if (totalIncomplete == true && result.Count > 2)
        {
            result.Clear();
        }

        return result;
    }

    /// <summary>
    /// Refreshes the wrapper's available tasks first, so the breaking-change query sees current
    /// availability.
    /// </summary>
    public override IPromise UpdateCaseWithProgress(string caseName)
    {
        ArticyWrapper.SetupAvailableTasks();

        return ManageBreakingChange(caseName);
    }

    /// <summary>
    /// For each available BreakingChange, completes every fragment its walk returns and applies the
    /// resource value of each completed BreakingChange to the player. Progression is saved only if
    /// something was completed.
    /// </summary>
    private IPromise ManageBreakingChange( string caseName )
    {
        var pendingCompletion = false;

        //complete all breaking changes in Available Task Tree
        var availableBreakingChange = ArticyWrapper.FindAvailableFragmentsOfType<BreakingChange>(false);
        foreach(var breakingChange in availableBreakingChange)
        {
            var visited = FindCompletedFragmentFromBreakingPoint(breakingChange);
            foreach(var fragment in visited)
            {
                // Set for any returned fragment, even when the walk returned only its start.
                pendingCompletion = true;
                ArticyWrapper.CompleteFragment(fragment);
                if (fragment is BreakingChange)
                {
                    var fragmentBreakingChange = fragment as BreakingChange;
                    var user = TaldavexSingleton.Context.CurrentUser.Get();
                    // ResourceType 1 subtracts ResourceValue from the case's spent stars, but only
                    // when they are non-zero; types 2 and 0 go to GiveOrSpend as cash and energy.
                    // For example, value 3 with type 1 and 5 spent stars leaves 2. Other types
                    // change nothing.
                    if (fragmentBreakingChange.ResourceValue != 0)
                    {
                        if (fragmentBreakingChange.ResourceType == 1 && user.GetCaseData(caseName).SpentStars.Value != 0)
                        {
                            user.GetCaseData(caseName).SpentStars.Value -= fragmentBreakingChange.ResourceValue;
                        }
                        else if (fragmentBreakingChange.ResourceType == 2)
                        {
                            GiveOrSpend(ResourceType.Cash, fragmentBreakingChange.ResourceValue);
                        }
                        else if (fragmentBreakingChange.ResourceType == 0)
                        {
                            GiveOrSpend(ResourceType.Energy, fragmentBreakingChange.ResourceValue);
                        }
                    }
                }
            }
        }

        // Uses the same progression rule as CompleteUnusedFragments.
        if (pendingCompletion)
        {
            if (TaldavexSingleton.Context.CurrentUser.Get().GetCaseData(caseName).IsCompleted.Get())
            {
                TaldavexSingleton.Context.CurrentUser.Get().GetCaseData(caseName).Progression.Set("Completed");
            }
            else
            {
                TaldavexSingleton.Context.CurrentUser.Get().GetCaseData(caseName).Progression.Set(ArticyWrapper.GetProgression());
            }

            TaldavexSingleton.Context.Save();
        }
        
        return Deferred<object>.Success(null);
    }

    /// <summary>
    /// A positive amount is granted after the happy-hours modifier is applied. Zero or a negative
    /// amount is spent (its opposite is the cost given to SpendResource), tagged "BreakingChange".
    /// </summary>
    private void GiveOrSpend(ResourceType resType, int amount)
    {
        if (amount > 0)
        {
            var happyHours = SwrveConfig.Get<HappyHoursConfig>();
            // Only grants pass through the happy-hours modifier; spends use the raw amount.
            amount = happyHours.ApplyResourceModifier(amount, resType.ToString(), false, false);
            
            ResourcesHelper.GiveResource(resType, amount, false, true);
        }
        else
        {
            // Example: amount -4 spends 4, and amount 0 also lands here and spends 0.
            ResourcesHelper.SpendResource(resType, "BreakingChange", -amount, 1, false);
        }
    }
}

/*
 * Turns the loaded content map into lookups shared by the whole process. Deserialize fills one
 * static field per data table, so every reader sees the same tables and a later deserialize
 * replaces them all. The client_settings and voxel_settings tables become single records through
 * FillSettings. The fuel_types, game_settings and island_settings tables use ReadString and
 * string-keyed dictionaries, matching entry types that set stringKey; every other table uses
 * ReadInt, matching entry types that set intKey. Each table name passed in must match its name in
 * the data exactly, and each entry type decides which of its fields becomes the key.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;


namespace TelnoFen.MagicCraft.Content
{
    /// <summary>
    /// Derives from ContentMapHardCoded, whose Deserialize runs only after every table here has
    /// been assigned.
    /// </summary>
    public class ContentMap : ContentMapHardCoded
    {
        /// <summary>
        /// Single settings records rather than dictionaries; like every static field here, they
        /// stay null until Deserialize assigns them.
        /// </summary>
        public static ClientSettingsEntries ClientSettings;
        public static VoxelSettingsEntries VoxelSettings;
        /// <summary>
        /// Int-keyed tables; the key is whatever field each entry copies into intKey, which is id
        /// for most, but artikul_id, race_id or class_id for a few.
        /// </summary>
        public static Dictionary<int, ArtikulsEntries> Artikuls;
        public static Dictionary<int, ArtikulModelsEntries> ArtikulModels;
        public static Dictionary<int, ArtikulSkillsEntries> ArtikulSkills;
        public static Dictionary<int, AtlasesEntries> Atlases;
        public static Dictionary<int, BonusesEntries> Bonuses;
        public static Dictionary<int, BonusItemsEntries> BonusItems;
        public static Dictionary<int, BuildingsEntries> Buildings;
        public static Dictionary<int, DurabilityTypesEntries> DurabilityTypes;
        /// <summary>
        /// String-keyed because FuelTypesEntries and GameSettingsEntries copy a string id into
        /// stringKey.
        /// </summary>
        public static Dictionary<string, FuelTypesEntries> FuelTypes;
        public static Dictionary<string, GameSettingsEntries> GameSettings;
        public static Dictionary<int, InstrumentsEntries> Instruments;
        /// <summary>
        /// IslandSettings is keyed by string, while Islands and the other island tables are keyed
        /// by int.
        /// </summary>
        public static Dictionary<string, IslandSettingsEntries> IslandSettings;
        public static Dictionary<int, IslandsEntries> Islands;
        public static Dictionary<int, IslandObjectsEntries> IslandObjects;
        public static Dictionary<int, CommonIslandsEntries> CommonIslands;
        public static Dictionary<int, CommonIslandObjectsEntries> CommonIslandObjects;
        public static Dictionary<int, CommonIslandSpawnPointsEntries> CommonIslandSpawnPoints;
        public static Dictionary<int, CommonIslandInvariableAreasEntries> CommonIslandInvariableAreas;
        public static Dictionary<int, ObjectModelsEntries> ObjectModels;
        public static Dictionary<int, PersRacesEntries> PersRaces;
        public static Dictionary<int, PersClassesEntries> PersClasses;
        public static Dictionary<int, RecipesEntries> Recipes;
        public static Dictionary<int, RecipeGroupsEntries> RecipeGroups;
        public static Dictionary<int, RecipeBuildingsEntries> RecipeBuildings;
        public static Dictionary<int, RecipeItemsEntries> RecipeItems;
        public static Dictionary<int, SkinsEntries> Skins;
        public static Dictionary<int, SoundsEntries> Sounds;
        public static Dictionary<int, SoundGroupsEntries> SoundGroups;
        public static Dictionary<int, SoundGroupLinksEntries> SoundGroupLinks;
        public static Dictionary<int, TexturesEntries> Textures;
        public static Dictionary<int, VoxelsEntries> Voxels;
        public static Dictionary<int, VoxelModelsEntries> VoxelModels;
        public static Dictionary<int, VoxelTexturesEntries> VoxelTextures;
        public static Dictionary<int, VoxelLogicSettingsEntries> VoxelLogicSettings;
        public static Dictionary<int, VoxelOptionsEntries> VoxelOptions;

        /// <summary>
        /// Each assignment replaces the whole static table, so loading a new map, for example in
        /// another language, swaps every table.
        /// </summary>
        public override void Deserialize()
        {
            
            ClientSettings = this.FillSettings<ClientSettingsEntries>("client_settings");
            VoxelSettings = this.FillSettings<VoxelSettingsEntries>("voxel_settings");

            Artikuls = this.ReadInt<ArtikulsEntries>("artikuls");
            ArtikulModels = this.ReadInt<ArtikulModelsEntries>("artikul_models");
            ArtikulSkills = this.ReadInt<ArtikulSkillsEntries>("artikul_skills");
            Atlases = this.ReadInt<AtlasesEntries>("atlases");
            Bonuses = this.ReadInt<BonusesEntries>("bonuses");
            BonusItems = this.ReadInt<BonusItemsEntries>("bonus_items");
            Buildings = this.ReadInt<BuildingsEntries>("buildings");
            DurabilityTypes = this.ReadInt<DurabilityTypesEntries>("durability_types");
            // Uses ReadString, not ReadInt, because this entry type fills stringKey and leaves
            // intKey unset.
            FuelTypes = this.ReadString<FuelTypesEntries>("fuel_types");
            GameSettings = this.ReadString<GameSettingsEntries>("game_settings");
            Instruments = this.ReadInt<InstrumentsEntries>("instruments");
            IslandSettings = this.ReadString<IslandSettingsEntries>("island_settings");
            Islands = this.ReadInt<IslandsEntries>("islands");
            IslandObjects = this.ReadInt<IslandObjectsEntries>("island_objects");
            CommonIslands = this.ReadInt<CommonIslandsEntries>("common_islands");
            CommonIslandObjects = this.ReadInt<CommonIslandObjectsEntries>("common_island_objects");
            CommonIslandSpawnPoints = this.ReadInt<CommonIslandSpawnPointsEntries>("common_island_spawn_points");
            CommonIslandInvariableAreas = this.ReadInt<CommonIslandInvariableAreasEntries>("common_island_invariable_areas");
            ObjectModels = this.ReadInt<ObjectModelsEntries>("object_models");
            PersRaces = this.ReadInt<PersRacesEntries>("pers_races");
            PersClasses = this.ReadInt<PersClassesEntries>("pers_classes");
            Recipes = this.ReadInt<RecipesEntries>("recipes");
            RecipeGroups = this.ReadInt<RecipeGroupsEntries>("recipe_groups");
            RecipeBuildings = this.ReadInt<RecipeBuildingsEntries>("recipe_buildings");
            RecipeItems = this.ReadInt<RecipeItemsEntries>("recipe_items");
            Skins = this.ReadInt<SkinsEntries>("skins");
            Sounds = this.ReadInt<SoundsEntries>("sounds");
            SoundGroups = this.ReadInt<SoundGroupsEntries>("sound_groups");
            SoundGroupLinks = this.ReadInt<SoundGroupLinksEntries>("sound_group_links");
            Textures = this.ReadInt<TexturesEntries>("textures");
            Voxels = this.ReadInt<VoxelsEntries>("voxels");
            VoxelModels = this.ReadInt<VoxelModelsEntries>("voxel_models");
            VoxelTextures = this.ReadInt<VoxelTexturesEntries>("voxel_textures");
            VoxelLogicSettings = this.ReadInt<VoxelLogicSettingsEntries>("voxel_logic_settings");
            VoxelOptions = this.ReadInt<VoxelOptionsEntries>("voxel_options");

            // Base deserialization runs last, after every static table has been assigned.
            base.Deserialize();
        }
    }
}

namespace com.garvilin.CommonWT.Properties {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Resources {
        
        private static System.Resources.ResourceManager resourceMan;
        
        private static System.Globalization.CultureInfo resourceCulture;
        
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public static System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    resourceMan = new System.Resources.ResourceManager("com.garvilin.CommonWT.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public static System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string AccuracyLimitNo {
            get {
                return ResourceManager.GetString("AccuracyLimitNo", resourceCulture);
            }
        }
        
        public static string AccuracyLimitTotal {
            get {
                return ResourceManager.GetString("AccuracyLimitTotal", resourceCulture);
            }
        }
        
        public static string AccuracyLimitTotalDescription {
            get {
                return ResourceManager.GetString("AccuracyLimitTotalDescription", resourceCulture);
            }
        }
        
        public static string AccuracyLimitTotalUnit {
            get {
                return ResourceManager.GetString("AccuracyLimitTotalUnit", resourceCulture);
            }
        }
        
        public static string AccuracyLimitWord {
            get {
                return ResourceManager.GetString("AccuracyLimitWord", resourceCulture);
            }
        }
        
        public static string AccuracyLimitWordDescription {
            get {
                return ResourceManager.GetString("AccuracyLimitWordDescription", resourceCulture);
            }
        }
        
        public static string AchievementCategoryRank {
            get {
                return ResourceManager.GetString("AchievementCategoryRank", resourceCulture);
            }
        }
        
        public static string AchievementNoRank {
            get {
                return ResourceManager.GetString("AchievementNoRank", resourceCulture);
            }
        }
        
        public static string AchievementNoResult {
            get {
                return ResourceManager.GetString("AchievementNoResult", resourceCulture);
            }
        }
        
        public static string AchievementPractice {
            get {
                return ResourceManager.GetString("AchievementPractice", resourceCulture);
            }
        }
        
        public static string AchievementRanking {
            get {
                return ResourceManager.GetString("AchievementRanking", resourceCulture);
            }
        }
        
        public static string AchievementRankingHelp {
            get {
                return ResourceManager.GetString("AchievementRankingHelp", resourceCulture);
            }
        }
        
        public static string AchievementTotalPoint {
            get {
                return ResourceManager.GetString("AchievementTotalPoint", resourceCulture);
            }
        }
        
        public static string AchievementTotalRank {
            get {
                return ResourceManager.GetString("AchievementTotalRank", resourceCulture);
            }
        }
        
        public static string AchievementUpdate {
            get {
                return ResourceManager.GetString("AchievementUpdate", resourceCulture);
            }
        }
        
        public static string AddTips {
            get {
                return ResourceManager.GetString("AddTips", resourceCulture);
            }
        }
        
        public static string AdminProcess {
            get {
                return ResourceManager.GetString("AdminProcess", resourceCulture);
            }
        }
        
        public static string Author {
            get {
                return ResourceManager.GetString("Author", resourceCulture);
            }
        }
        
        public static string BattleHelp1a {
            get {
                return ResourceManager.GetString("BattleHelp1a", resourceCulture);
            }
        }
        
        public static string BattleHelp1b {
            get {
                return ResourceManager.GetString("BattleHelp1b", resourceCulture);
            }
        }
        
        public static string BattleHelp1c {
            get {
                return ResourceManager.GetString("BattleHelp1c", resourceCulture);
            }
        }
        
        public static string BattleHelp2a {
            get {
                return ResourceManager.GetString("BattleHelp2a", resourceCulture);
            }
        }
        
        public static string BattleHelp2b {
            get {
                return ResourceManager.GetString("BattleHelp2b", resourceCulture);
            }
        }
        
        public static string BattleHelp2c {
            get {
                return ResourceManager.GetString("BattleHelp2c", resourceCulture);
            }
        }
        
        public static string BattleHelp3 {
            get {
                return ResourceManager.GetString("BattleHelp3", resourceCulture);
            }
        }
        
        public static string BattleHelp4 {
            get {
                return ResourceManager.GetString("BattleHelp4", resourceCulture);
            }
        }
        
        public static string BattleHelp5a {
            get {
                return ResourceManager.GetString("BattleHelp5a", resourceCulture);
            }
        }
        
        public static string BattleHelp5b {
            get {
                return ResourceManager.GetString("BattleHelp5b", resourceCulture);
            }
        }
        
        public static string ButtonBack {
            get {
                return ResourceManager.GetString("ButtonBack", resourceCulture);
            }
        }
        
        public static string ButtonCancel {
            get {
                return ResourceManager.GetString("ButtonCancel", resourceCulture);
            }
        }
        
        public static string ButtonChange {
            get {
                return ResourceManager.GetString("ButtonChange", resourceCulture);
            }
        }
        
        public static string ButtonChat {
            get {
                return ResourceManager.GetString("ButtonChat", resourceCulture);
            }
        }
        
        public static string ButtonClose {
            get {
                return ResourceManager.GetString("ButtonClose", resourceCulture);
            }
        }
        
        public static string ButtonComment {
            get {
                return ResourceManager.GetString("ButtonComment", resourceCulture);
            }
        }
        
        public static string ButtonDelete {
            get {
                return ResourceManager.GetString("ButtonDelete", resourceCulture);
            }
        }
        
        public static string ButtonEnd {
            get {
                return ResourceManager.GetString("ButtonEnd", resourceCulture);
            }
        }
        
        public static string ButtonFilter {
            get {
                return ResourceManager.GetString("ButtonFilter", resourceCulture);
            }
        }
        
        public static string ButtonImport {
            get {
                return ResourceManager.GetString("ButtonImport", resourceCulture);
            }
        }
        
        public static string ButtonKeyArray {
            get {
                return ResourceManager.GetString("ButtonKeyArray", resourceCulture);
            }
        }
        
        public static string ButtonLogoff {
            get {
                return ResourceManager.GetString("ButtonLogoff", resourceCulture);
            }
        }
        
        public static string ButtonOK {
            get {
                return ResourceManager.GetString("ButtonOK", resourceCulture);
            }
        }
        
        public static string ButtonOpen {
            get {
                return ResourceManager.GetString("ButtonOpen", resourceCulture);
            }
        }
        
        public static string ButtonOption {
            get {
                return ResourceManager.GetString("ButtonOption", resourceCulture);
            }
        }
        
        public static string ButtonPGDN {
            get {
                return ResourceManager.GetString("ButtonPGDN", resourceCulture);
            }
        }
        
        public static string ButtonPGUP {
            get {
                return ResourceManager.GetString("ButtonPGUP", resourceCulture);
            }
        }
        
        public static string ButtonRef {
            get {
                return ResourceManager.GetString("ButtonRef", resourceCulture);
            }
        }
        
        public static string ButtonReplay {
            get {
                return ResourceManager.GetString("ButtonReplay", resourceCulture);
            }
        }
        
        public static string ButtonReplayExport {
            get {
                return ResourceManager.GetString("ButtonReplayExport", resourceCulture);
            }
        }
        
        public static string ButtonRestore {
            get {
                return ResourceManager.GetString("ButtonRestore", resourceCulture);
            }
        }
        
        public static string ButtonRule {
            get {
                return ResourceManager.GetString("ButtonRule", resourceCulture);
            }
        }
        
        public static string ButtonSave {
            get {
                return ResourceManager.GetString("ButtonSave", resourceCulture);
            }
        }
        
        public static string ButtonShutUp {
            get {
                return ResourceManager.GetString("ButtonShutUp", resourceCulture);
            }
        }
        
        public static string ButtonSpeeddown {
            get {
                return ResourceManager.GetString("ButtonSpeeddown", resourceCulture);
            }
        }
        
        public static string ButtonSpeedup {
            get {
                return ResourceManager.GetString("ButtonSpeedup", resourceCulture);
            }
        }
        
        public static string ButtonStart {
            get {
                return ResourceManager.GetString("ButtonStart", resourceCulture);
            }
        }
        
        public static string ButtonUpdate {
            get {
                return ResourceManager.GetString("ButtonUpdate", resourceCulture);
            }
        }
        
        public static string ButtonUpload {
            get {
                return ResourceManager.GetString("ButtonUpload", resourceCulture);
            }
        }
        
        public static string ButtonZoom {
            get {
                return ResourceManager.GetString("ButtonZoom", resourceCulture);
            }
        }
        
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        public static string CancelLink {
            get {
                return ResourceManager.GetString("CancelLink", resourceCulture);
            }
        }
        
        public static string ChangeLink {
            get {
                return ResourceManager.GetString("ChangeLink", resourceCulture);
            }
        }
        
        public static string ChangePassword {
            get {
                return ResourceManager.GetString("ChangePassword", resourceCulture);
            }
        }
        
        public static string ChangePasswordConfirm {
            get {
                return ResourceManager.GetString("ChangePasswordConfirm", resourceCulture);
            }
        }
        
        public static string ChangePlayer {
            get {
                return ResourceManager.GetString("ChangePlayer", resourceCulture);
            }
        }
        
        public static string ChangeStatus {
            get {
                return ResourceManager.GetString("ChangeStatus", resourceCulture);
            }
        }
        
        public static string ColorBlack {
            get {
                return ResourceManager.GetString("ColorBlack", resourceCulture);
            }
        }
        
        public static string ColorBlue {
            get {
                return ResourceManager.GetString("ColorBlue", resourceCulture);
            }
        }
        
        public static string ColorBrown {
            get {
                return ResourceManager.GetString("ColorBrown", resourceCulture);
            }
        }
        
        public static string ColorGray {
            get {
                return ResourceManager.GetString("ColorGray", resourceCulture);
            }
        }
        
        public static string ColorGreen {
            get {
                return ResourceManager.GetString("ColorGreen", resourceCulture);
            }
        }
        
        public static string ColorOrange {
            get {
                return ResourceManager.GetString("ColorOrange", resourceCulture);
            }
        }
        
        public static string ColorPink {
            get {
                return ResourceManager.GetString("ColorPink", resourceCulture);
            }
        }
        
        public static string ColorPurple {
            get {
                return ResourceManager.GetString("ColorPurple", resourceCulture);
            }
        }
        
        public static string ColorRed {
            get {
                return ResourceManager.GetString("ColorRed", resourceCulture);
            }
        }
        
        public static string ColorWhite {
            get {
                return ResourceManager.GetString("ColorWhite", resourceCulture);
            }
        }
        
        public static string ColorYellow {
            get {
                return ResourceManager.GetString("ColorYellow", resourceCulture);
            }
        }
        
        public static string ConfigFileWT {
            get {
                return ResourceManager.GetString("ConfigFileWT", resourceCulture);
            }
        }
        
        public static string ConfigPlayerNameDefault {
            get {
                return ResourceManager.GetString("ConfigPlayerNameDefault", resourceCulture);
            }
        }
        
        public static string ConnectChange {
            get {
                return ResourceManager.GetString("ConnectChange", resourceCulture);
            }
        }
        
        public static string ConnectChanged {
            get {
                return ResourceManager.GetString("ConnectChanged", resourceCulture);
            }
        }
        
        public static string ConnectClientInternet {
            get {
                return ResourceManager.GetString("ConnectClientInternet", resourceCulture);
            }
        }
        
        public static string ConnectClientLan {
            get {
                return ResourceManager.GetString("ConnectClientLan", resourceCulture);
            }
        }
        
        public static string ConnectClientStart {
            get {
                return ResourceManager.GetString("ConnectClientStart", resourceCulture);
            }
        }
        
        public static string ConnectGameNameWatermark {
            get {
                return ResourceManager.GetString("ConnectGameNameWatermark", resourceCulture);
            }
        }
        
        public static string ConnectGuide {
            get {
                return ResourceManager.GetString("ConnectGuide", resourceCulture);
            }
        }
        
        public static string ConnectHostNameWatermark {
            get {
                return ResourceManager.GetString("ConnectHostNameWatermark", resourceCulture);
            }
        }
        
        public static string ConnectJoin {
            get {
                return ResourceManager.GetString("ConnectJoin", resourceCulture);
            }
        }
        
        public static string ConnectLink {
            get {
                return ResourceManager.GetString("ConnectLink", resourceCulture);
            }
        }
        
        public static string ConnectMethodGuide {
            get {
                return ResourceManager.GetString("ConnectMethodGuide", resourceCulture);
            }
        }
        
        public static string ConnectMethodNo {
            get {
                return ResourceManager.GetString("ConnectMethodNo", resourceCulture);
            }
        }
        
        public static string ConnectMethodReplay {
            get {
                return ResourceManager.GetString("ConnectMethodReplay", resourceCulture);
            }
        }
        
        public static string ConnectPlayerChangePassword {
            get {
                return ResourceManager.GetString("ConnectPlayerChangePassword", resourceCulture);
            }
        }
        
        public static string ConnectPlayerInfo {
            get {
                return ResourceManager.GetString("ConnectPlayerInfo", resourceCulture);
            }
        }
        
        public static string ConnectPlayerName {
            get {
                return ResourceManager.GetString("ConnectPlayerName", resourceCulture);
            }
        }
        
        public static string ConnectPlayerNameWatermark {
            get {
                return ResourceManager.GetString("ConnectPlayerNameWatermark", resourceCulture);
            }
        }
        
        public static string ConnectPlayerPassword {
            get {
                return ResourceManager.GetString("ConnectPlayerPassword", resourceCulture);
            }
        }
        
        public static string ConnectPlayerPasswordConfirmWatermark {
            get {
                return ResourceManager.GetString("ConnectPlayerPasswordConfirmWatermark", resourceCulture);
            }
        }
        
        public static string ConnectPlayerPasswordNewWatermark {
            get {
                return ResourceManager.GetString("ConnectPlayerPasswordNewWatermark", resourceCulture);
            }
        }
        
        public static string ConnectPlayerPasswordWatermark {
            get {
                return ResourceManager.GetString("ConnectPlayerPasswordWatermark", resourceCulture);
            }
        }
        
        public static string ConnectServerClient {
            get {
                return ResourceManager.GetString("ConnectServerClient", resourceCulture);
            }
        }
        
        public static string ConnectServerInternet {
            get {
                return ResourceManager.GetString("ConnectServerInternet", resourceCulture);
            }
        }
        
        public static string ConnectServerLan {
            get {
                return ResourceManager.GetString("ConnectServerLan", resourceCulture);
            }
        }
        
        public static string ConnectServerStart {
            get {
                return ResourceManager.GetString("ConnectServerStart", resourceCulture);
            }
        }
        
        public static string Copyright {
            get {
                return ResourceManager.GetString("Copyright", resourceCulture);
            }
        }
        
        public static string DeleteTips {
            get {
                return ResourceManager.GetString("DeleteTips", resourceCulture);
            }
        }
        
        public static string DirName {
            get {
                return ResourceManager.GetString("DirName", resourceCulture);
            }
        }
        
        public static string ErrorAlreadyStarted {
            get {
                return ResourceManager.GetString("ErrorAlreadyStarted", resourceCulture);
            }
        }
        
        public static string ErrorAutoPlayerInputMethod {
            get {
                return ResourceManager.GetString("ErrorAutoPlayerInputMethod", resourceCulture);
            }
        }
        
        public static string ErrorAutoPlayerLanguage {
            get {
                return ResourceManager.GetString("ErrorAutoPlayerLanguage", resourceCulture);
            }
        }
        
        public static string ErrorCantCancel {
            get {
                return ResourceManager.GetString("ErrorCantCancel", resourceCulture);
            }
        }
        
        public static string ErrorConfig {
            get {
                return ResourceManager.GetString("ErrorConfig", resourceCulture);
            }
        }
        
        public static string ErrorDisconnect {
            get {
                return ResourceManager.GetString("ErrorDisconnect", resourceCulture);
            }
        }
        
        public static string ErrorGameKey {
            get {
                return ResourceManager.GetString("ErrorGameKey", resourceCulture);
            }
        }
        
        public static string ErrorHostName {
            get {
                return ResourceManager.GetString("ErrorHostName", resourceCulture);
            }
        }
        
        public static string ErrorInitApp {
            get {
                return ResourceManager.GetString("ErrorInitApp", resourceCulture);
            }
        }
        
        public static string ErrorInputKeyboard {
            get {
                return ResourceManager.GetString("ErrorInputKeyboard", resourceCulture);
            }
        }
        
        public static string ErrorInputKeyboardCorrupt {
            get {
                return ResourceManager.GetString("ErrorInputKeyboardCorrupt", resourceCulture);
            }
        }
        
        public static string ErrorInputKeyboardNew {
            get {
                return ResourceManager.GetString("ErrorInputKeyboardNew", resourceCulture);
            }
        }
        
        public static string ErrorInputMethod {
            get {
                return ResourceManager.GetString("ErrorInputMethod", resourceCulture);
            }
        }
        
        public static string ErrorInputMethodCorrupt {
            get {
                return ResourceManager.GetString("ErrorInputMethodCorrupt", resourceCulture);
            }
        }
        
        public static string ErrorInputMethodNew {
            get {
                return ResourceManager.GetString("ErrorInputMethodNew", resourceCulture);
            }
        }
        
        public static string ErrorInputMethodNoModule {
            get {
                return ResourceManager.GetString("ErrorInputMethodNoModule", resourceCulture);
            }
        }
        
        public static string ErrorInvalidReplay {
            get {
                return ResourceManager.GetString("ErrorInvalidReplay", resourceCulture);
            }
        }
        
        public static string ErrorInvalidVersion {
            get {
                return ResourceManager.GetString("ErrorInvalidVersion", resourceCulture);
            }
        }
        
        public static string ErrorKeyboard {
            get {
                return ResourceManager.GetString("ErrorKeyboard", resourceCulture);
            }
        }
        
        public static string ErrorLanguage {
            get {
                return ResourceManager.GetString("ErrorLanguage", resourceCulture);
            }
        }
        
        public static string ErrorMakeWord {
            get {
                return ResourceManager.GetString("ErrorMakeWord", resourceCulture);
            }
        }
        
        public static string ErrorNewReplay {
            get {
                return ResourceManager.GetString("ErrorNewReplay", resourceCulture);
            }
        }
        
        public static string ErrorNoInputKeyboard {
            get {
                return ResourceManager.GetString("ErrorNoInputKeyboard", resourceCulture);
            }
        }
        
        public static string ErrorNoInputMethod {
            get {
                return ResourceManager.GetString("ErrorNoInputMethod", resourceCulture);
            }
        }
        
        public static string ErrorNoUser {
            get {
                return ResourceManager.GetString("ErrorNoUser", resourceCulture);
            }
        }
        
        public static string ErrorNoWord {
            get {
                return ResourceManager.GetString("ErrorNoWord", resourceCulture);
            }
        }
        
        public static string ErrorPlayerLimit {
            get {
                return ResourceManager.GetString("ErrorPlayerLimit", resourceCulture);
            }
        }
        
        public static string ErrorPlayerName {
            get {
                return ResourceManager.GetString("ErrorPlayerName", resourceCulture);
            }
        }
        
        public static string ErrorPlayerNewPassword {
            get {
                return ResourceManager.GetString("ErrorPlayerNewPassword", resourceCulture);
            }
        }
        
        public static string ErrorPlayerPassword {
            get {
                return ResourceManager.GetString("ErrorPlayerPassword", resourceCulture);
            }
        }
        
        public static string ErrorPlayerPasswordConfirm {
            get {
                return ResourceManager.GetString("ErrorPlayerPasswordConfirm", resourceCulture);
            }
        }
        
        public static string ErrorPlayerPasswordMatch {
            get {
                return ResourceManager.GetString("ErrorPlayerPasswordMatch", resourceCulture);
            }
        }
        
        public static string ErrorPluginLoad {
            get {
                return ResourceManager.GetString("ErrorPluginLoad", resourceCulture);
            }
        }
        
        public static string ErrorPluginSecurity {
            get {
                return ResourceManager.GetString("ErrorPluginSecurity", resourceCulture);
            }
        }
        
        public static string ErrorRankingRegister {
            get {
                return ResourceManager.GetString("ErrorRankingRegister", resourceCulture);
            }
        }
        
        public static string ErrorReplayCorrupt {
            get {
                return ResourceManager.GetString("ErrorReplayCorrupt", resourceCulture);
            }
        }
        
        public static string ErrorReplayOpen {
            get {
                return ResourceManager.GetString("ErrorReplayOpen", resourceCulture);
            }
        }
        
        public static string ErrorReplaySave {
            get {
                return ResourceManager.GetString("ErrorReplaySave", resourceCulture);
            }
        }
        
        public static string ErrorScoreCorrupt {
            get {
                return ResourceManager.GetString("ErrorScoreCorrupt", resourceCulture);
            }
        }
        
        public static string ErrorScoreLoad {
            get {
                return ResourceManager.GetString("ErrorScoreLoad", resourceCulture);
            }
        }
        
        public static string ErrorScoreNew {
            get {
                return ResourceManager.GetString("ErrorScoreNew", resourceCulture);
            }
        }
        
        public static string ErrorScoreSave {
            get {
                return ResourceManager.GetString("ErrorScoreSave", resourceCulture);
            }
        }
        
        public static string ErrorUserAuth {
            get {
                return ResourceManager.GetString("ErrorUserAuth", resourceCulture);
            }
        }
        
        public static string ErrorUserChange {
            get {
                return ResourceManager.GetString("ErrorUserChange", resourceCulture);
            }
        }
        
        public static string ErrorUserCreate {
            get {
                return ResourceManager.GetString("ErrorUserCreate", resourceCulture);
            }
        }
        
        public static string ErrorUserExist {
            get {
                return ResourceManager.GetString("ErrorUserExist", resourceCulture);
            }
        }
        
        public static string ErrorWebRanking {
            get {
                return ResourceManager.GetString("ErrorWebRanking", resourceCulture);
            }
        }
        
        public static string ErrorWordCheck {
            get {
                return ResourceManager.GetString("ErrorWordCheck", resourceCulture);
            }
        }
        
        public static string ErrorWordCorrupt {
            get {
                return ResourceManager.GetString("ErrorWordCorrupt", resourceCulture);
            }
        }
        
        public static string ErrorWordCount {
            get {
                return ResourceManager.GetString("ErrorWordCount", resourceCulture);
            }
        }
        
        public static string ErrorWordCountRange {
            get {
                return ResourceManager.GetString("ErrorWordCountRange", resourceCulture);
            }
        }
        
        public static string ErrorWordLoad {
            get {
                return ResourceManager.GetString("ErrorWordLoad", resourceCulture);
            }
        }
        
        public static string ErrorWordNew {
            get {
                return ResourceManager.GetString("ErrorWordNew", resourceCulture);
            }
        }
        
        public static string ExistLabel {
            get {
                return ResourceManager.GetString("ExistLabel", resourceCulture);
            }
        }
        
        public static string FilterAll {
            get {
                return ResourceManager.GetString("FilterAll", resourceCulture);
            }
        }
        
        public static string FilterInputMethod {
            get {
                return ResourceManager.GetString("FilterInputMethod", resourceCulture);
            }
        }
        
        public static string FilterOrder {
            get {
                return ResourceManager.GetString("FilterOrder", resourceCulture);
            }
        }
        
        public static string FilterOrderAsc {
            get {
                return ResourceManager.GetString("FilterOrderAsc", resourceCulture);
            }
        }
        
        public static string FilterOrderDesc {
            get {
                return ResourceManager.GetString("FilterOrderDesc", resourceCulture);
            }
        }
        
        public static string FilterPlatform {
            get {
                return ResourceManager.GetString("FilterPlatform", resourceCulture);
            }
        }
        
        public static string FilterSearch {
            get {
                return ResourceManager.GetString("FilterSearch", resourceCulture);
            }
        }
        
        public static string FilterSort {
            get {
                return ResourceManager.GetString("FilterSort", resourceCulture);
            }
        }
        
        public static string FilterSortDate {
            get {
                return ResourceManager.GetString("FilterSortDate", resourceCulture);
            }
        }
        
        public static string FilterSortTotalPoint {
            get {
                return ResourceManager.GetString("FilterSortTotalPoint", resourceCulture);
            }
        }
        
        public static string FilterTitle {
            get {
                return ResourceManager.GetString("FilterTitle", resourceCulture);
            }
        }
        
        public static string FilterWord {
            get {
                return ResourceManager.GetString("FilterWord", resourceCulture);
            }
        }
        
        public static string FolderChat {
            get {
                return ResourceManager.GetString("FolderChat", resourceCulture);
            }
        }
        
        public static string FolderImage {
            get {
                return ResourceManager.GetString("FolderImage", resourceCulture);
            }
        }
        
        public static string FolderInputMethod {
            get {
                return ResourceManager.GetString("FolderInputMethod", resourceCulture);
            }
        }
        
        public static string FolderReplay {
            get {
                return ResourceManager.GetString("FolderReplay", resourceCulture);
            }
        }
        
        public static string FolderSound {
            get {
                return ResourceManager.GetString("FolderSound", resourceCulture);
            }
        }
        
        public static string FolderWord {
            get {
                return ResourceManager.GetString("FolderWord", resourceCulture);
            }
        }
        
        public static string GameAccuracy {
            get {
                return ResourceManager.GetString("GameAccuracy", resourceCulture);
            }
        }
        
        public static string GameSlash {
            get {
                return ResourceManager.GetString("GameSlash", resourceCulture);
            }
        }
        
        public static string GameSpeed {
            get {
                return ResourceManager.GetString("GameSpeed", resourceCulture);
            }
        }
        
        public static string GameTotal {
            get {
                return ResourceManager.GetString("GameTotal", resourceCulture);
            }
        }
        
        public static string GameWaitTime {
            get {
                return ResourceManager.GetString("GameWaitTime", resourceCulture);
            }
        }
        
        public static string GameWords {
            get {
                return ResourceManager.GetString("GameWords", resourceCulture);
            }
        }
        
        public static string GraphAccuracy {
            get {
                return ResourceManager.GetString("GraphAccuracy", resourceCulture);
            }
        }
        
        public static string GraphSpeed {
            get {
                return ResourceManager.GetString("GraphSpeed", resourceCulture);
            }
        }
        
        public static string HideLabel {
            get {
                return ResourceManager.GetString("HideLabel", resourceCulture);
            }
        }
        
        public static string HistoryExt {
            get {
                return ResourceManager.GetString("HistoryExt", resourceCulture);
            }
        }
        
        public static string HistoryName {
            get {
                return ResourceManager.GetString("HistoryName", resourceCulture);
            }
        }
        
        public static string HostLink {
            get {
                return ResourceManager.GetString("HostLink", resourceCulture);
            }
        }
        
        public static string HostName {
            get {
                return ResourceManager.GetString("HostName", resourceCulture);
            }
        }
        
        public static string ID {
            get {
                return ResourceManager.GetString("ID", resourceCulture);
            }
        }
        
        public static string ImageAchievement {
            get {
                return ResourceManager.GetString("ImageAchievement", resourceCulture);
            }
        }
        
        public static string ImageBack {
            get {
                return ResourceManager.GetString("ImageBack", resourceCulture);
            }
        }
        
        public static string ImageBattle {
            get {
                return ResourceManager.GetString("ImageBattle", resourceCulture);
            }
        }
        
        public static string ImageCPU {
            get {
                return ResourceManager.GetString("ImageCPU", resourceCulture);
            }
        }
        
        public static string ImagePreference {
            get {
                return ResourceManager.GetString("ImagePreference", resourceCulture);
            }
        }
        
        public static string ImageRanking {
            get {
                return ResourceManager.GetString("ImageRanking", resourceCulture);
            }
        }
        
        public static string ImageReplay {
            get {
                return ResourceManager.GetString("ImageReplay", resourceCulture);
            }
        }
        
        public static string ImageResult {
            get {
                return ResourceManager.GetString("ImageResult", resourceCulture);
            }
        }
        
        public static string ImageSingle {
            get {
                return ResourceManager.GetString("ImageSingle", resourceCulture);
            }
        }
        
        public static string ImageTitle {
            get {
                return ResourceManager.GetString("ImageTitle", resourceCulture);
            }
        }
        
        public static string InputKeyboardExt {
            get {
                return ResourceManager.GetString("InputKeyboardExt", resourceCulture);
            }
        }
        
        public static string InputMethod50 {
            get {
                return ResourceManager.GetString("InputMethod50", resourceCulture);
            }
        }
        
        public static string InputMethodAndroid {
            get {
                return ResourceManager.GetString("InputMethodAndroid", resourceCulture);
            }
        }
        
        public static string InputMethodCustomize {
            get {
                return ResourceManager.GetString("InputMethodCustomize", resourceCulture);
            }
        }
        
        public static string InputMethodDvorak {
            get {
                return ResourceManager.GetString("InputMethodDvorak", resourceCulture);
            }
        }
        
        public static string InputMethodExt {
            get {
                return ResourceManager.GetString("InputMethodExt", resourceCulture);
            }
        }
        
        public static string InputMethodIOS {
            get {
                return ResourceManager.GetString("InputMethodIOS", resourceCulture);
            }
        }
        
        public static string InputMethodJISKana {
            get {
                return ResourceManager.GetString("InputMethodJISKana", resourceCulture);
            }
        }
        
        public static string InputMethodKeyEdit {
            get {
                return ResourceManager.GetString("InputMethodKeyEdit", resourceCulture);
            }
        }
        
        public static string InputMethodLevelPrefix {
            get {
                return ResourceManager.GetString("InputMethodLevelPrefix", resourceCulture);
            }
        }
        
        public static string InputMethodNICOLA {
            get {
                return ResourceManager.GetString("InputMethodNICOLA", resourceCulture);
            }
        }
        
        public static string InputMethodNicolaLeft {
            get {
                return ResourceManager.GetString("InputMethodNicolaLeft", resourceCulture);
            }
        }
        
        public static string InputMethodNicolaRight {
            get {
                return ResourceManager.GetString("InputMethodNicolaRight", resourceCulture);
            }
        }
        
        public static string InputMethodQwerty {
            get {
                return ResourceManager.GetString("InputMethodQwerty", resourceCulture);
            }
        }
        
        public static string InputMethodUnknown {
            get {
                return ResourceManager.GetString("InputMethodUnknown", resourceCulture);
            }
        }
        
        public static string ItemValue {
            get {
                return ResourceManager.GetString("ItemValue", resourceCulture);
            }
        }
        
        public static string KB101 {
            get {
                return ResourceManager.GetString("KB101", resourceCulture);
            }
        }
        
        public static string KB106 {
            get {
                return ResourceManager.GetString("KB106", resourceCulture);
            }
        }
        
        public static string KBENSoft {
            get {
                return ResourceManager.GetString("KBENSoft", resourceCulture);
            }
        }
        
        public static string KBJPSoft {
            get {
                return ResourceManager.GetString("KBJPSoft", resourceCulture);
            }
        }
        
        public static string KeyArray {
            get {
                return ResourceManager.GetString("KeyArray", resourceCulture);
            }
        }
        
        public static string KeyNoShift {
            get {
                return ResourceManager.GetString("KeyNoShift", resourceCulture);
            }
        }
        
        public static string KeyShift {
            get {
                return ResourceManager.GetString("KeyShift", resourceCulture);
            }
        }
        
        public static string KeyShift1 {
            get {
                return ResourceManager.GetString("KeyShift1", resourceCulture);
            }
        }
        
        public static string KeyShift2 {
            get {
                return ResourceManager.GetString("KeyShift2", resourceCulture);
            }
        }
        
        public static string License {
            get {
                return ResourceManager.GetString("License", resourceCulture);
            }
        }
        
        public static string LicenseURL {
            get {
                return ResourceManager.GetString("LicenseURL", resourceCulture);
            }
        }
        
        public static string Loading {
            get {
                return ResourceManager.GetString("Loading", resourceCulture);
            }
        }
        
        public static string Login {
            get {
                return ResourceManager.GetString("Login", resourceCulture);
            }
        }
        
        public static string LoginLabel {
            get {
                return ResourceManager.GetString("LoginLabel", resourceCulture);
            }
        }
        
        public static string MenuAppAbout {
            get {
                return ResourceManager.GetString("MenuAppAbout", resourceCulture);
            }
        }
        
        public static string MenuAppHide {
            get {
                return ResourceManager.GetString("MenuAppHide", resourceCulture);
            }
        }
        
        public static string MenuAppHideOthers {
            get {
                return ResourceManager.GetString("MenuAppHideOthers", resourceCulture);
            }
        }
        
        public static string MenuAppQuit {
            get {
                return ResourceManager.GetString("MenuAppQuit", resourceCulture);
            }
        }
        
        public static string MenuAppShowAll {
            get {
                return ResourceManager.GetString("MenuAppShowAll", resourceCulture);
            }
        }
        
        public static string MenuEdit {
            get {
                return ResourceManager.GetString("MenuEdit", resourceCulture);
            }
        }
        
        public static string MenuEditCopy {
            get {
                return ResourceManager.GetString("MenuEditCopy", resourceCulture);
            }
        }
        
        public static string MenuEditCut {
            get {
                return ResourceManager.GetString("MenuEditCut", resourceCulture);
            }
        }
        
        public static string MenuEditDelete {
            get {
                return ResourceManager.GetString("MenuEditDelete", resourceCulture);
            }
        }
        
        public static string MenuEditPaste {
            get {
                return ResourceManager.GetString("MenuEditPaste", resourceCulture);
            }
        }
        
        public static string MenuEditRedo {
            get {
                return ResourceManager.GetString("MenuEditRedo", resourceCulture);
            }
        }
        
        public static string MenuEditSelectAll {
            get {
                return ResourceManager.GetString("MenuEditSelectAll", resourceCulture);
            }
        }
        
        public static string MenuEditUndo {
            get {
                return ResourceManager.GetString("MenuEditUndo", resourceCulture);
            }
        }
        
        public static string MenuFile {
            get {
                return ResourceManager.GetString("MenuFile", resourceCulture);
            }
        }
        
        public static string MenuFileClose {
            get {
                return ResourceManager.GetString("MenuFileClose", resourceCulture);
            }
        }
        
        public static string MenuHelp {
            get {
                return ResourceManager.GetString("MenuHelp", resourceCulture);
            }
        }
        
        public static string MenuHelpHelp {
            get {
                return ResourceManager.GetString("MenuHelpHelp", resourceCulture);
            }
        }
        
        public static string MenuItemBackgroundCenter {
            get {
                return ResourceManager.GetString("MenuItemBackgroundCenter", resourceCulture);
            }
        }
        
        public static string MenuItemBackgroundColor {
            get {
                return ResourceManager.GetString("MenuItemBackgroundColor", resourceCulture);
            }
        }
        
        public static string MenuItemBackgroundImage {
            get {
                return ResourceManager.GetString("MenuItemBackgroundImage", resourceCulture);
            }
        }
        
        public static string MenuItemBackgroundOpacity {
            get {
                return ResourceManager.GetString("MenuItemBackgroundOpacity", resourceCulture);
            }
        }
        
        public static string MenuItemIsBackgroundAspect {
            get {
                return ResourceManager.GetString("MenuItemIsBackgroundAspect", resourceCulture);
            }
        }
        
        public static string MenuItemIsBackgroundImage {
            get {
                return ResourceManager.GetString("MenuItemIsBackgroundImage", resourceCulture);
            }
        }
        
        public static string MenuWindow {
            get {
                return ResourceManager.GetString("MenuWindow", resourceCulture);
            }
        }
        
        public static string MenuWindowFront {
            get {
                return ResourceManager.GetString("MenuWindowFront", resourceCulture);
            }
        }
        
        public static string MenuWindowMinimize {
            get {
                return ResourceManager.GetString("MenuWindowMinimize", resourceCulture);
            }
        }
        
        public static string MenuWindowReopen {
            get {
                return ResourceManager.GetString("MenuWindowReopen", resourceCulture);
            }
        }
        
        public static string MenuWindowZoom {
            get {
                return ResourceManager.GetString("MenuWindowZoom", resourceCulture);
            }
        }
        
        public static string Multiple {
            get {
                return ResourceManager.GetString("Multiple", resourceCulture);
            }
        }
        
        public static string NewLabel {
            get {
                return ResourceManager.GetString("NewLabel", resourceCulture);
            }
        }
        
        public static string NotifyBattle {
            get {
                return ResourceManager.GetString("NotifyBattle", resourceCulture);
            }
        }
        
        public static string Off {
            get {
                return ResourceManager.GetString("Off", resourceCulture);
            }
        }
        
        public static string OfficialWord {
            get {
                return ResourceManager.GetString("OfficialWord", resourceCulture);
            }
        }
        
        public static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        public static string OKLink {
            get {
                return ResourceManager.GetString("OKLink", resourceCulture);
            }
        }
        
        public static string On {
            get {
                return ResourceManager.GetString("On", resourceCulture);
            }
        }
        
        public static string OpenImage {
            get {
                return ResourceManager.GetString("OpenImage", resourceCulture);
            }
        }
        
        public static string OpenReplay {
            get {
                return ResourceManager.GetString("OpenReplay", resourceCulture);
            }
        }
        
        public static string OpenScore {
            get {
                return ResourceManager.GetString("OpenScore", resourceCulture);
            }
        }
        
        public static string OpenTitle {
            get {
                return ResourceManager.GetString("OpenTitle", resourceCulture);
            }
        }
        
        public static string OpenWord {
            get {
                return ResourceManager.GetString("OpenWord", resourceCulture);
            }
        }
        
        public static string OptionDesc {
            get {
                return ResourceManager.GetString("OptionDesc", resourceCulture);
            }
        }
        
        public static string OptionIdleTime {
            get {
                return ResourceManager.GetString("OptionIdleTime", resourceCulture);
            }
        }
        
        public static string OptionIgnores {
            get {
                return ResourceManager.GetString("OptionIgnores", resourceCulture);
            }
        }
        
        public static string OptionKeywords {
            get {
                return ResourceManager.GetString("OptionKeywords", resourceCulture);
            }
        }
        
        public static string OptionLevel {
            get {
                return ResourceManager.GetString("OptionLevel", resourceCulture);
            }
        }
        
        public static string OptionLevelAuto {
            get {
                return ResourceManager.GetString("OptionLevelAuto", resourceCulture);
            }
        }
        
        public static string Password {
            get {
                return ResourceManager.GetString("Password", resourceCulture);
            }
        }
        
        public static string PlayerLimit {
            get {
                return ResourceManager.GetString("PlayerLimit", resourceCulture);
            }
        }
        
        public static string PluginDisplayFormat1 {
            get {
                return ResourceManager.GetString("PluginDisplayFormat1", resourceCulture);
            }
        }
        
        public static string PluginDisplayFormat2 {
            get {
                return ResourceManager.GetString("PluginDisplayFormat2", resourceCulture);
            }
        }
        
        public static string PluginDisplayFormat3 {
            get {
                return ResourceManager.GetString("PluginDisplayFormat3", resourceCulture);
            }
        }
        
        public static string PluginExt {
            get {
                return ResourceManager.GetString("PluginExt", resourceCulture);
            }
        }
        
        public static string PluginLoader_LoadError {
            get {
                return ResourceManager.GetString("PluginLoader_LoadError", resourceCulture);
            }
        }
        
        public static string PluginSign {
            get {
                return ResourceManager.GetString("PluginSign", resourceCulture);
            }
        }
        
        public static string PreferenceHost {
            get {
                return ResourceManager.GetString("PreferenceHost", resourceCulture);
            }
        }
        
        public static string PreferenceHostDescription {
            get {
                return ResourceManager.GetString("PreferenceHostDescription", resourceCulture);
            }
        }
        
        public static string PreferenceHostExternal {
            get {
                return ResourceManager.GetString("PreferenceHostExternal", resourceCulture);
            }
        }
        
        public static string PreferenceHostNotOpenPort {
            get {
                return ResourceManager.GetString("PreferenceHostNotOpenPort", resourceCulture);
            }
        }
        
        public static string PreferenceHostOpenPort {
            get {
                return ResourceManager.GetString("PreferenceHostOpenPort", resourceCulture);
            }
        }
        
        public static string PreferenceLanguageEnglish {
            get {
                return ResourceManager.GetString("PreferenceLanguageEnglish", resourceCulture);
            }
        }
        
        public static string PreferenceLanguageJapanese {
            get {
                return ResourceManager.GetString("PreferenceLanguageJapanese", resourceCulture);
            }
        }
        
        public static string PreferenceMenuDisplay {
            get {
                return ResourceManager.GetString("PreferenceMenuDisplay", resourceCulture);
            }
        }
        
        public static string PreferenceMenuEnableSound {
            get {
                return ResourceManager.GetString("PreferenceMenuEnableSound", resourceCulture);
            }
        }
        
        public static string PreferenceMenuEnableSoundDescription {
            get {
                return ResourceManager.GetString("PreferenceMenuEnableSoundDescription", resourceCulture);
            }
        }
        
        public static string PreferenceMenuIsBackground {
            get {
                return ResourceManager.GetString("PreferenceMenuIsBackground", resourceCulture);
            }
        }
        
        public static string PreferenceMenuIsBackgroundDescription {
            get {
                return ResourceManager.GetString("PreferenceMenuIsBackgroundDescription", resourceCulture);
            }
        }
        
        public static string PreferenceMenuLanguage {
            get {
                return ResourceManager.GetString("PreferenceMenuLanguage", resourceCulture);
            }
        }
        
        public static string PreferenceMenuLanguageDescription {
            get {
                return ResourceManager.GetString("PreferenceMenuLanguageDescription", resourceCulture);
            }
        }
        
        public static string PreferenceMenuMaxPlayers {
            get {
                return ResourceManager.GetString("PreferenceMenuMaxPlayers", resourceCulture);
            }
        }
        
        public static string PreferenceMenuMaxPlayersDescription {
            get {
                return ResourceManager.GetString("PreferenceMenuMaxPlayersDescription", resourceCulture);
            }
        }
        
        public static string PreferenceMenuMultiplayer {
            get {
                return ResourceManager.GetString("PreferenceMenuMultiplayer", resourceCulture);
            }
        }
        
        public static string PreferenceMenuMultiplayerDescription {
            get {
                return ResourceManager.GetString("PreferenceMenuMultiplayerDescription", resourceCulture);
            }
        }
        
        public static string PreferenceMenuNetwork {
            get {
                return ResourceManager.GetString("PreferenceMenuNetwork", resourceCulture);
            }
        }
        
        public static string PreferenceMenuPhysicalKeyboard {
            get {
                return ResourceManager.GetString("PreferenceMenuPhysicalKeyboard", resourceCulture);
            }
        }
        
        public static string PreferenceMenuPhysicalKeyboardDescription {
            get {
                return ResourceManager.GetString("PreferenceMenuPhysicalKeyboardDescription", resourceCulture);
            }
        }
        
        public static string PreferenceMenuSound {
            get {
                return ResourceManager.GetString("PreferenceMenuSound", resourceCulture);
            }
        }
        
        public static string PreferenceOpenPort {
            get {
                return ResourceManager.GetString("PreferenceOpenPort", resourceCulture);
            }
        }
        
        public static string PreferenceOpenPortDescription {
            get {
                return ResourceManager.GetString("PreferenceOpenPortDescription", resourceCulture);
            }
        }
        
        public static string PreferenceOpenPortEveryTime {
            get {
                return ResourceManager.GetString("PreferenceOpenPortEveryTime", resourceCulture);
            }
        }
        
        public static string PreferenceOpenPortKeep {
            get {
                return ResourceManager.GetString("PreferenceOpenPortKeep", resourceCulture);
            }
        }
        
        public static string PreferenceOpenPortNotOpen {
            get {
                return ResourceManager.GetString("PreferenceOpenPortNotOpen", resourceCulture);
            }
        }
        
        public static string PrivacyPolicy {
            get {
                return ResourceManager.GetString("PrivacyPolicy", resourceCulture);
            }
        }
        
        public static string PrivacyPolicyURL {
            get {
                return ResourceManager.GetString("PrivacyPolicyURL", resourceCulture);
            }
        }
        
        public static string Proxy {
            get {
                return ResourceManager.GetString("Proxy", resourceCulture);
            }
        }
        
        public static string ProxyID {
            get {
                return ResourceManager.GetString("ProxyID", resourceCulture);
            }
        }
        
        public static string ProxyPassword {
            get {
                return ResourceManager.GetString("ProxyPassword", resourceCulture);
            }
        }
        
        public static string RankDetail {
            get {
                return ResourceManager.GetString("RankDetail", resourceCulture);
            }
        }
        
        public static string RankHeaderAccuracy {
            get {
                return ResourceManager.GetString("RankHeaderAccuracy", resourceCulture);
            }
        }
        
        public static string RankHeaderComment {
            get {
                return ResourceManager.GetString("RankHeaderComment", resourceCulture);
            }
        }
        
        public static string RankHeaderComplete {
            get {
                return ResourceManager.GetString("RankHeaderComplete", resourceCulture);
            }
        }
        
        public static string RankHeaderDate {
            get {
                return ResourceManager.GetString("RankHeaderDate", resourceCulture);
            }
        }
        
        public static string RankHeaderDetail {
            get {
                return ResourceManager.GetString("RankHeaderDetail", resourceCulture);
            }
        }
        
        public static string RankHeaderInputMethodName {
            get {
                return ResourceManager.GetString("RankHeaderInputMethodName", resourceCulture);
            }
        }
        
        public static string RankHeaderName {
            get {
                return ResourceManager.GetString("RankHeaderName", resourceCulture);
            }
        }
        
        public static string RankHeaderRank {
            get {
                return ResourceManager.GetString("RankHeaderRank", resourceCulture);
            }
        }
        
        public static string RankHeaderSpeed {
            get {
                return ResourceManager.GetString("RankHeaderSpeed", resourceCulture);
            }
        }
        
        public static string RankHeaderTotal {
            get {
                return ResourceManager.GetString("RankHeaderTotal", resourceCulture);
            }
        }
        
        public static string RankHeaderWordName {
            get {
                return ResourceManager.GetString("RankHeaderWordName", resourceCulture);
            }
        }
        
        public static string RankHeaderWords {
            get {
                return ResourceManager.GetString("RankHeaderWords", resourceCulture);
            }
        }
        
        public static string RankHelp {
            get {
                return ResourceManager.GetString("RankHelp", resourceCulture);
            }
        }
        
        public static string RankingChanged {
            get {
                return ResourceManager.GetString("RankingChanged", resourceCulture);
            }
        }
        
        public static string RankingMenuAchievement {
            get {
                return ResourceManager.GetString("RankingMenuAchievement", resourceCulture);
            }
        }
        
        public static string RankingMenuHistory {
            get {
                return ResourceManager.GetString("RankingMenuHistory", resourceCulture);
            }
        }
        
        public static string RankingMenuLocal {
            get {
                return ResourceManager.GetString("RankingMenuLocal", resourceCulture);
            }
        }
        
        public static string RankingMenuWeb {
            get {
                return ResourceManager.GetString("RankingMenuWeb", resourceCulture);
            }
        }
        
        public static string RankingUploaded {
            get {
                return ResourceManager.GetString("RankingUploaded", resourceCulture);
            }
        }
        
        public static string RankTotalPoint {
            get {
                return ResourceManager.GetString("RankTotalPoint", resourceCulture);
            }
        }
        
        public static string RankWordCount {
            get {
                return ResourceManager.GetString("RankWordCount", resourceCulture);
            }
        }
        
        public static string RemoveStatus {
            get {
                return ResourceManager.GetString("RemoveStatus", resourceCulture);
            }
        }
        
        public static string ReplayDelExt {
            get {
                return ResourceManager.GetString("ReplayDelExt", resourceCulture);
            }
        }
        
        public static string ReplayExt {
            get {
                return ResourceManager.GetString("ReplayExt", resourceCulture);
            }
        }
        
        public static string ReplayName {
            get {
                return ResourceManager.GetString("ReplayName", resourceCulture);
            }
        }
        
        public static string ResultAccuracy1 {
            get {
                return ResourceManager.GetString("ResultAccuracy1", resourceCulture);
            }
        }
        
        public static string ResultAccuracy2 {
            get {
                return ResourceManager.GetString("ResultAccuracy2", resourceCulture);
            }
        }
        
        public static string ResultAccuracy3 {
            get {
                return ResourceManager.GetString("ResultAccuracy3", resourceCulture);
            }
        }
        
        public static string ResultAccuracyUnit {
            get {
                return ResourceManager.GetString("ResultAccuracyUnit", resourceCulture);
            }
        }
        
        public static string ResultComplete1 {
            get {
                return ResourceManager.GetString("ResultComplete1", resourceCulture);
            }
        }
        
        public static string ResultComplete2 {
            get {
                return ResourceManager.GetString("ResultComplete2", resourceCulture);
            }
        }
        
        public static string ResultComplete3 {
            get {
                return ResourceManager.GetString("ResultComplete3", resourceCulture);
            }
        }
        
        public static string ResultLose {
            get {
                return ResourceManager.GetString("ResultLose", resourceCulture);
            }
        }
        
        public static string ResultName {
            get {
                return ResourceManager.GetString("ResultName", resourceCulture);
            }
        }
        
        public static string ResultSpeed1 {
            get {
                return ResourceManager.GetString("ResultSpeed1", resourceCulture);
            }
        }
        
        public static string ResultSpeed2 {
            get {
                return ResourceManager.GetString("ResultSpeed2", resourceCulture);
            }
        }
        
        public static string ResultSpeed3 {
            get {
                return ResourceManager.GetString("ResultSpeed3", resourceCulture);
            }
        }
        
        public static string ResultSpeedKana {
            get {
                return ResourceManager.GetString("ResultSpeedKana", resourceCulture);
            }
        }
        
        public static string ResultSpeedRoman {
            get {
                return ResourceManager.GetString("ResultSpeedRoman", resourceCulture);
            }
        }
        
        public static string ResultTotalPoint1 {
            get {
                return ResourceManager.GetString("ResultTotalPoint1", resourceCulture);
            }
        }
        
        public static string ResultTotalPoint2 {
            get {
                return ResourceManager.GetString("ResultTotalPoint2", resourceCulture);
            }
        }
        
        public static string ResultTotalPoint3 {
            get {
                return ResourceManager.GetString("ResultTotalPoint3", resourceCulture);
            }
        }
        
        public static string ResultTotalPointUnit {
            get {
                return ResourceManager.GetString("ResultTotalPointUnit", resourceCulture);
            }
        }
        
        public static string ResultWin {
            get {
                return ResourceManager.GetString("ResultWin", resourceCulture);
            }
        }
        
        public static string Retired {
            get {
                return ResourceManager.GetString("Retired", resourceCulture);
            }
        }
        
        public static string RuleAutoPlayerInputMethod {
            get {
                return ResourceManager.GetString("RuleAutoPlayerInputMethod", resourceCulture);
            }
        }
        
        public static string RuleAutoPlayerLevel {
            get {
                return ResourceManager.GetString("RuleAutoPlayerLevel", resourceCulture);
            }
        }
        
        public static string RuleAutoPlayerType {
            get {
                return ResourceManager.GetString("RuleAutoPlayerType", resourceCulture);
            }
        }
        
        public static string RuleColorDescription {
            get {
                return ResourceManager.GetString("RuleColorDescription", resourceCulture);
            }
        }
        
        public static string RuleCPU {
            get {
                return ResourceManager.GetString("RuleCPU", resourceCulture);
            }
        }
        
        public static string RuleCPUDescription {
            get {
                return ResourceManager.GetString("RuleCPUDescription", resourceCulture);
            }
        }
        
        public static string RuleCPUInputMethod {
            get {
                return ResourceManager.GetString("RuleCPUInputMethod", resourceCulture);
            }
        }
        
        public static string RuleCPUInputMethodAuto {
            get {
                return ResourceManager.GetString("RuleCPUInputMethodAuto", resourceCulture);
            }
        }
        
        public static string RuleCPUInputMethodDescription {
            get {
                return ResourceManager.GetString("RuleCPUInputMethodDescription", resourceCulture);
            }
        }
        
        public static string RuleCurrent {
            get {
                return ResourceManager.GetString("RuleCurrent", resourceCulture);
            }
        }
        
        public static string RuleGameTitle {
            get {
                return ResourceManager.GetString("RuleGameTitle", resourceCulture);
            }
        }
        
        public static string RuleGameTitleDescription {
            get {
                return ResourceManager.GetString("RuleGameTitleDescription", resourceCulture);
            }
        }
        
        public static string RuleInputKeyboard {
            get {
                return ResourceManager.GetString("RuleInputKeyboard", resourceCulture);
            }
        }
        
        public static string RuleInputKeyboardDescription {
            get {
                return ResourceManager.GetString("RuleInputKeyboardDescription", resourceCulture);
            }
        }
        
        public static string RuleInputMethod {
            get {
                return ResourceManager.GetString("RuleInputMethod", resourceCulture);
            }
        }
        
        public static string RuleInputMethodDescription {
            get {
                return ResourceManager.GetString("RuleInputMethodDescription", resourceCulture);
            }
        }
        
        public static string RuleMenuCPU {
            get {
                return ResourceManager.GetString("RuleMenuCPU", resourceCulture);
            }
        }
        
        public static string RuleMenuGalleryList {
            get {
                return ResourceManager.GetString("RuleMenuGalleryList", resourceCulture);
            }
        }
        
        public static string RuleMenuPlayer {
            get {
                return ResourceManager.GetString("RuleMenuPlayer", resourceCulture);
            }
        }
        
        public static string RuleMenuPlayerList {
            get {
                return ResourceManager.GetString("RuleMenuPlayerList", resourceCulture);
            }
        }
        
        public static string RuleMenuReplay {
            get {
                return ResourceManager.GetString("RuleMenuReplay", resourceCulture);
            }
        }
        
        public static string RuleMenuRule {
            get {
                return ResourceManager.GetString("RuleMenuRule", resourceCulture);
            }
        }
        
        public static string RuleMenuRuleSetting {
            get {
                return ResourceManager.GetString("RuleMenuRuleSetting", resourceCulture);
            }
        }
        
        public static string RulePlayerColor {
            get {
                return ResourceManager.GetString("RulePlayerColor", resourceCulture);
            }
        }
        
        public static string RulePlayerDescription {
            get {
                return ResourceManager.GetString("RulePlayerDescription", resourceCulture);
            }
        }
        
        public static string RulePlayerName {
            get {
                return ResourceManager.GetString("RulePlayerName", resourceCulture);
            }
        }
        
        public static string RulePlayerNameWatermark {
            get {
                return ResourceManager.GetString("RulePlayerNameWatermark", resourceCulture);
            }
        }
        
        public static string RuleReplayLocal {
            get {
                return ResourceManager.GetString("RuleReplayLocal", resourceCulture);
            }
        }
        
        public static string RuleReplayLocalDescription {
            get {
                return ResourceManager.GetString("RuleReplayLocalDescription", resourceCulture);
            }
        }
        
        public static string RuleReplayLocalNo {
            get {
                return ResourceManager.GetString("RuleReplayLocalNo", resourceCulture);
            }
        }
        
        public static string RuleReplayLocalYes {
            get {
                return ResourceManager.GetString("RuleReplayLocalYes", resourceCulture);
            }
        }
        
        public static string RuleWinAll {
            get {
                return ResourceManager.GetString("RuleWinAll", resourceCulture);
            }
        }
        
        public static string RuleWinAllDescription {
            get {
                return ResourceManager.GetString("RuleWinAllDescription", resourceCulture);
            }
        }
        
        public static string RuleWinAllTotalPoint {
            get {
                return ResourceManager.GetString("RuleWinAllTotalPoint", resourceCulture);
            }
        }
        
        public static string RuleWinAllTotalPointDescription {
            get {
                return ResourceManager.GetString("RuleWinAllTotalPointDescription", resourceCulture);
            }
        }
        
        public static string RuleWinAllWords {
            get {
                return ResourceManager.GetString("RuleWinAllWords", resourceCulture);
            }
        }
        
        public static string RuleWinAllWordsDescription {
            get {
                return ResourceManager.GetString("RuleWinAllWordsDescription", resourceCulture);
            }
        }
        
        public static string RuleWord {
            get {
                return ResourceManager.GetString("RuleWord", resourceCulture);
            }
        }
        
        public static string RuleWordCount {
            get {
                return ResourceManager.GetString("RuleWordCount", resourceCulture);
            }
        }
        
        public static string RuleWordCountDescription {
            get {
                return ResourceManager.GetString("RuleWordCountDescription", resourceCulture);
            }
        }
        
        public static string RuleWordDescription {
            get {
                return ResourceManager.GetString("RuleWordDescription", resourceCulture);
            }
        }
        
        public static string SaveTitle {
            get {
                return ResourceManager.GetString("SaveTitle", resourceCulture);
            }
        }
        
        public static string ScoreTypeAndroid {
            get {
                return ResourceManager.GetString("ScoreTypeAndroid", resourceCulture);
            }
        }
        
        public static string ScoreTypeAndroidTablet {
            get {
                return ResourceManager.GetString("ScoreTypeAndroidTablet", resourceCulture);
            }
        }
        
        public static string ScoreTypeIPad {
            get {
                return ResourceManager.GetString("ScoreTypeIPad", resourceCulture);
            }
        }
        
        public static string ScoreTypeIPhone {
            get {
                return ResourceManager.GetString("ScoreTypeIPhone", resourceCulture);
            }
        }
        
        public static string ScoreTypeUnknown {
            get {
                return ResourceManager.GetString("ScoreTypeUnknown", resourceCulture);
            }
        }
        
        public static string ScoreWords {
            get {
                return ResourceManager.GetString("ScoreWords", resourceCulture);
            }
        }
        
        public static string ShowLabel {
            get {
                return ResourceManager.GetString("ShowLabel", resourceCulture);
            }
        }
        
        public static string SoundClick {
            get {
                return ResourceManager.GetString("SoundClick", resourceCulture);
            }
        }
        
        public static string SoundCount {
            get {
                return ResourceManager.GetString("SoundCount", resourceCulture);
            }
        }
        
        public static string SoundMiss {
            get {
                return ResourceManager.GetString("SoundMiss", resourceCulture);
            }
        }
        
        public static string SoundOk {
            get {
                return ResourceManager.GetString("SoundOk", resourceCulture);
            }
        }
        
        public static string SoundStart {
            get {
                return ResourceManager.GetString("SoundStart", resourceCulture);
            }
        }
        
        public static string SoundType {
            get {
                return ResourceManager.GetString("SoundType", resourceCulture);
            }
        }
        
        public static string StatusGallery {
            get {
                return ResourceManager.GetString("StatusGallery", resourceCulture);
            }
        }
        
        public static string StatusGame {
            get {
                return ResourceManager.GetString("StatusGame", resourceCulture);
            }
        }
        
        public static string StatusNone {
            get {
                return ResourceManager.GetString("StatusNone", resourceCulture);
            }
        }
        
        public static string StatusRetired {
            get {
                return ResourceManager.GetString("StatusRetired", resourceCulture);
            }
        }
        
        public static string StatusWaiting {
            get {
                return ResourceManager.GetString("StatusWaiting", resourceCulture);
            }
        }
        
        public static string TcpCantConnect {
            get {
                return ResourceManager.GetString("TcpCantConnect", resourceCulture);
            }
        }
        
        public static string TcpCantHost {
            get {
                return ResourceManager.GetString("TcpCantHost", resourceCulture);
            }
        }
        
        public static string TcpDisconnected {
            get {
                return ResourceManager.GetString("TcpDisconnected", resourceCulture);
            }
        }
        
        public static string TcpNetworkUsed {
            get {
                return ResourceManager.GetString("TcpNetworkUsed", resourceCulture);
            }
        }
        
        public static string TcpNoNetwork {
            get {
                return ResourceManager.GetString("TcpNoNetwork", resourceCulture);
            }
        }
        
        public static string TcpNotAllowed {
            get {
                return ResourceManager.GetString("TcpNotAllowed", resourceCulture);
            }
        }
        
        public static string Title {
            get {
                return ResourceManager.GetString("Title", resourceCulture);
            }
        }
        
        public static string TitleBattleName {
            get {
                return ResourceManager.GetString("TitleBattleName", resourceCulture);
            }
        }
        
        public static string TitleCount {
            get {
                return ResourceManager.GetString("TitleCount", resourceCulture);
            }
        }
        
        public static string TitleCPUDetail {
            get {
                return ResourceManager.GetString("TitleCPUDetail", resourceCulture);
            }
        }
        
        public static string TitleCPUName {
            get {
                return ResourceManager.GetString("TitleCPUName", resourceCulture);
            }
        }
        
        public static string TitleLobbyDetail {
            get {
                return ResourceManager.GetString("TitleLobbyDetail", resourceCulture);
            }
        }
        
        public static string TitleLobbyName {
            get {
                return ResourceManager.GetString("TitleLobbyName", resourceCulture);
            }
        }
        
        public static string TitlePreference {
            get {
                return ResourceManager.GetString("TitlePreference", resourceCulture);
            }
        }
        
        public static string TitlePreferenceDetail {
            get {
                return ResourceManager.GetString("TitlePreferenceDetail", resourceCulture);
            }
        }
        
        public static string TitlePreferenceName {
            get {
                return ResourceManager.GetString("TitlePreferenceName", resourceCulture);
            }
        }
        
        public static string TitleRanking {
            get {
                return ResourceManager.GetString("TitleRanking", resourceCulture);
            }
        }
        
        public static string TitleRecordDetail {
            get {
                return ResourceManager.GetString("TitleRecordDetail", resourceCulture);
            }
        }
        
        public static string TitleRecordName {
            get {
                return ResourceManager.GetString("TitleRecordName", resourceCulture);
            }
        }
        
        public static string TitleReplayName {
            get {
                return ResourceManager.GetString("TitleReplayName", resourceCulture);
            }
        }
        
        public static string TitleResult {
            get {
                return ResourceManager.GetString("TitleResult", resourceCulture);
            }
        }
        
        public static string TitleSingleDetail {
            get {
                return ResourceManager.GetString("TitleSingleDetail", resourceCulture);
            }
        }
        
        public static string TitleSingleName {
            get {
                return ResourceManager.GetString("TitleSingleName", resourceCulture);
            }
        }
        
        public static string TitleURL {
            get {
                return ResourceManager.GetString("TitleURL", resourceCulture);
            }
        }
        
        public static string UploadChange {
            get {
                return ResourceManager.GetString("UploadChange", resourceCulture);
            }
        }
        
        public static string UploadCreate {
            get {
                return ResourceManager.GetString("UploadCreate", resourceCulture);
            }
        }
        
        public static string UploadExisting {
            get {
                return ResourceManager.GetString("UploadExisting", resourceCulture);
            }
        }
        
        public static string UploadExistPlayer1 {
            get {
                return ResourceManager.GetString("UploadExistPlayer1", resourceCulture);
            }
        }
        
        public static string UploadExistPlayer2 {
            get {
                return ResourceManager.GetString("UploadExistPlayer2", resourceCulture);
            }
        }
        
        public static string UploadNewPlayer1 {
            get {
                return ResourceManager.GetString("UploadNewPlayer1", resourceCulture);
            }
        }
        
        public static string UploadNewPlayer2 {
            get {
                return ResourceManager.GetString("UploadNewPlayer2", resourceCulture);
            }
        }
        
        public static string UploadNewPlayer4 {
            get {
                return ResourceManager.GetString("UploadNewPlayer4", resourceCulture);
            }
        }
        
        public static string UploadNewPlayer5 {
            get {
                return ResourceManager.GetString("UploadNewPlayer5", resourceCulture);
            }
        }
        
        public static string UploadNewPlayer7 {
            get {
                return ResourceManager.GetString("UploadNewPlayer7", resourceCulture);
            }
        }
        
        public static string UploadTitle {
            get {
                return ResourceManager.GetString("UploadTitle", resourceCulture);
            }
        }
        
        public static string Version {
            get {
                return ResourceManager.GetString("Version", resourceCulture);
            }
        }
        
        public static string WaitTime {
            get {
                return ResourceManager.GetString("WaitTime", resourceCulture);
            }
        }
        
        public static string WaitTimeDescription {
            get {
                return ResourceManager.GetString("WaitTimeDescription", resourceCulture);
            }
        }
        
        public static string WaitTimeNo {
            get {
                return ResourceManager.GetString("WaitTimeNo", resourceCulture);
            }
        }
        
        public static string WaitTimeValue {
            get {
                return ResourceManager.GetString("WaitTimeValue", resourceCulture);
            }
        }
        
        public static string WarningDeleteScore {
            get {
                return ResourceManager.GetString("WarningDeleteScore", resourceCulture);
            }
        }
        
        public static string WarningLink {
            get {
                return ResourceManager.GetString("WarningLink", resourceCulture);
            }
        }
        
        public static string WinPlayer {
            get {
                return ResourceManager.GetString("WinPlayer", resourceCulture);
            }
        }
        
        public static string WordAll {
            get {
                return ResourceManager.GetString("WordAll", resourceCulture);
            }
        }
        
        public static string WordExt {
            get {
                return ResourceManager.GetString("WordExt", resourceCulture);
            }
        }
        
        public static string WTSite {
            get {
                return ResourceManager.GetString("WTSite", resourceCulture);
            }
        }
        
        public static string Zoom {
            get {
                return ResourceManager.GetString("Zoom", resourceCulture);
            }
        }
    }
}

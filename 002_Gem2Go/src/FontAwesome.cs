namespace Gem2Go
{
    /// <summary>
    /// Only static members are declared here, so callers read values as FontAwesome.FACheck without
    /// an instance. The values are property getters, not const fields, so C# will not accept them
    /// where a compile-time constant is required. That rules out attribute arguments, switch case
    /// labels and optional-parameter defaults; code in those places has to repeat the literal or
    /// compare the values at run time.
    /// </summary>
    public class FontAwesome
    {
        /// <summary>
        /// Font family of the solid icons, named as TextLabel.FontStyle names that face.
        /// </summary>
        public static string FASolid => nameof(TextLabel.FontStyle.FontAwesomeSolid);

        #region Regular

        #region FAAbacus - Js

        public static string FAAbacus => "\uF640";

        #endregion

        #region FAAcorn - Js

        public static string FAAcorn => "\uF6AE";

        #endregion

        #region FAAd - Js

        public static string FAAd => "\uF641";

        #endregion

        #region FAAddressBook - Js

        public static string FAAddressBook => "\uF2B9";

        #endregion

        #region FAAddressCard - Js

        public static string FAAddressCard => "\uF2BB";

        #endregion

        #region FAAdjust - Js

        public static string FAAdjust => "\uF042";

        #endregion

        #region FAAirConditioner - Js

        public static string FAAirConditioner => "\uF8F4";

        #endregion

        #region FAAirFreshener - Js

        public static string FAAirFreshener => "\uF5D0";

        #endregion

        #region FAAlarmClock - Js

        public static string FAAlarmClock => "\uF34E";

        #endregion

        #region FAAlarmExclamation - Js

        public static string FAAlarmExclamation => "\uF843";

        #endregion

        #region FAAlarmPlus - Js

        public static string FAAlarmPlus => "\uF844";

        #endregion

        #region FAAlarmSnooze - Js

        public static string FAAlarmSnooze => "\uF845";

        #endregion

        #region FAAlbum - Js

        public static string FAAlbum => "\uF89F";

        #endregion

        #region FAAlbumCollection - Js

        public static string FAAlbumCollection => "\uF8A0";

        #endregion

        #region FAAlicorn - Js

        public static string FAAlicorn => "\uF6B0";

        #endregion

        #region FAAlien - Js

        public static string FAAlien => "\uF8F5";

        #endregion

        #region FAAlienMonster - Js

        public static string FAAlienMonster => "\uF8F6";

        #endregion

        #region FAAlignCenter - Js

        /// <summary>
        /// The align entries are listed by name, so Center (F037) comes before Left (F036), Right
        /// (F038) and Justify (F039). By code the order is left, center, right, justify.
        /// FAAlignSlash at F846 lies outside that run.
        /// </summary>
        public static string FAAlignCenter => "\uF037";

        #endregion

        #region FAAlignJustify - Js

        public static string FAAlignJustify => "\uF039";

        #endregion

        #region FAAlignLeft - Js

        public static string FAAlignLeft => "\uF036";

        #endregion

        #region FAAlignRight - Js

        public static string FAAlignRight => "\uF038";

        #endregion

        #region FAAlignSlash - Js

        public static string FAAlignSlash => "\uF846";

        #endregion

        #region FAAllergies - Js

        public static string FAAllergies => "\uF461";

        #endregion

        #region FAAmbulance - Js

        public static string FAAmbulance => "\uF0F9";

        #endregion

        #region FAAmericanSignLanguageInterpreting - Js

        public static string FAAmericanSignLanguageInterpreting => "\uF2A3";

        #endregion

        #region FAAmpGuitar - Js

        public static string FAAmpGuitar => "\uF8A1";

        #endregion

        #region FAAnalytics - Js

        public static string FAAnalytics => "\uF643";

        #endregion

        #region FAAnchor - Js

        public static string FAAnchor => "\uF13D";

        #endregion

        #region FAAngel - Js

        public static string FAAngel => "\uF779";

        #endregion

        #region FAAngleDoubleDown - Js

        /// <summary>
        /// The double-angle entries use F100 to F103 and the single-angle entries F104 to F107.
        /// Within each set the offset is left +0, right +1, up +2, down +3. So Down, listed first
        /// by name, has the highest value: F103 here and F107 for FAAngleDown.
        /// </summary>
        public static string FAAngleDoubleDown => "\uF103";

        #endregion

        #region FAAngleDoubleLeft - Js

        public static string FAAngleDoubleLeft => "\uF100";

        #endregion

        #region FAAngleDoubleRight - Js

        public static string FAAngleDoubleRight => "\uF101";

        #endregion

        #region FAAngleDoubleUp - Js

        public static string FAAngleDoubleUp => "\uF102";

        #endregion

        #region FAAngleDown - Js

        public static string FAAngleDown => "\uF107";

        #endregion

        #region FAAngleLeft - Js

        public static string FAAngleLeft => "\uF104";

        #endregion

        #region FAAngleRight - Js

        public static string FAAngleRight => "\uF105";

        #endregion

        #region FAAngleUp - Js

        public static string FAAngleUp => "\uF106";

        #endregion

        #region FAAngry - Js

        public static string FAAngry => "\uF556";

        #endregion

        #region FAAnkh - Js

        public static string FAAnkh => "\uF644";

        #endregion

        #region FAAppleAlt - Js

        public static string FAAppleAlt => "\uF5D1";

        #endregion

        #region FAAppleCrate - Js

        public static string FAAppleCrate => "\uF6B1";

        #endregion

        #region FAArchive - Js

        public static string FAArchive => "\uF187";

        #endregion

        #region FAArchway - Js

        public static string FAArchway => "\uF557";

        #endregion

        #region FAArrowAltCircleDown - Js

        /// <summary>
        /// These four take F358 to F35B in the same order as their names: Down, Left, Right, Up.
        /// This differs from the left, right, up, down offsets used by the angle and circle-arrow
        /// sets.
        /// </summary>
        public static string FAArrowAltCircleDown => "\uF358";

        #endregion

        #region FAArrowAltCircleLeft - Js

        public static string FAArrowAltCircleLeft => "\uF359";

        #endregion

        #region FAArrowAltCircleRight - Js

        public static string FAArrowAltCircleRight => "\uF35A";

        #endregion

        #region FAArrowAltCircleUp - Js

        public static string FAArrowAltCircleUp => "\uF35B";

        #endregion

        #region FAArrowAltDown - Js

        /// <summary>
        /// Alt Down, Left, Right and Up use F354 to F357. They sit between the Alt square arrows
        /// (F350 to F353) and the Alt circle arrows (F358 to F35B), so F350 to F35B form three
        /// back-to-back blocks of four.
        /// </summary>
        public static string FAArrowAltDown => "\uF354";

        #endregion

        #region FAArrowAltFromBottom - Js

        /// <summary>
        /// Alt "from" arrows run F346 to F349 and Alt "to" arrows F34A to F34D. Both follow the
        /// order Bottom, Left, Right, Top. The plain "from" arrows further down fill F342 to F345,
        /// just before this block.
        /// </summary>
        public static string FAArrowAltFromBottom => "\uF346";

        #endregion

        #region FAArrowAltFromLeft - Js

        public static string FAArrowAltFromLeft => "\uF347";

        #endregion

        #region FAArrowAltFromRight - Js

        public static string FAArrowAltFromRight => "\uF348";

        #endregion

        #region FAArrowAltFromTop - Js

        public static string FAArrowAltFromTop => "\uF349";

        #endregion

        #region FAArrowAltLeft - Js

        public static string FAArrowAltLeft => "\uF355";

        #endregion

        #region FAArrowAltRight - Js

        public static string FAArrowAltRight => "\uF356";

        #endregion

        #region FAArrowAltSquareDown - Js

        /// <summary>
        /// The Alt square arrows hold F350 to F353 in name order Down, Left, Right, Up. They start
        /// the three-block run that continues with the plain Alt arrows at F354.
        /// </summary>
        public static string FAArrowAltSquareDown => "\uF350";

        #endregion

        #region FAArrowAltSquareLeft - Js

        public static string FAArrowAltSquareLeft => "\uF351";

        #endregion

        #region FAArrowAltSquareRight - Js

        public static string FAArrowAltSquareRight => "\uF352";

        #endregion

        #region FAArrowAltSquareUp - Js

        public static string FAArrowAltSquareUp => "\uF353";

        #endregion

        #region FAArrowAltToBottom - Js

        public static string FAArrowAltToBottom => "\uF34A";

        #endregion

        #region FAArrowAltToLeft - Js

        public static string FAArrowAltToLeft => "\uF34B";

        #endregion

        #region FAArrowAltToRight - Js

        public static string FAArrowAltToRight => "\uF34C";

        #endregion

        #region FAArrowAltToTop - Js

        public static string FAArrowAltToTop => "\uF34D";

        #endregion

        #region FAArrowAltUp - Js

        public static string FAArrowAltUp => "\uF357";

        #endregion

        #region FAArrowCircleDown - Js

        /// <summary>
        /// The circle arrows run F0A8 (Left), F0A9 (Right), F0AA (Up) and F0AB (Down). This follows
        /// the same left, right, up, down offsets as the angle sets, so the name-sorted listing
        /// does not match code order.
        /// </summary>
        public static string FAArrowCircleDown => "\uF0AB";

        #endregion

        #region FAArrowCircleLeft - Js

        public static string FAArrowCircleLeft => "\uF0A8";

        #endregion

        #region FAArrowCircleRight - Js

        public static string FAArrowCircleRight => "\uF0A9";

        #endregion

        #region FAArrowCircleUp - Js

        public static string FAArrowCircleUp => "\uF0AA";

        #endregion

        #region FAArrowDown - Js

        /// <summary>
        /// Plain arrows use F060 (Left), F061 (Right), F062 (Up) and F063 (Down). As with the
        /// circle arrows, Down has the highest value even though it is listed first.
        /// </summary>
        public static string FAArrowDown => "\uF063";

        #endregion

        #region FAArrowFromBottom - Js

        /// <summary>
        /// Plain "from" arrows take F342 to F345 in the order Bottom, Left, Right, Top. They end
        /// one below FAArrowAltFromBottom at F346.
        /// </summary>
        public static string FAArrowFromBottom => "\uF342";

        #endregion

        #region FAArrowFromLeft - Js

        public static string FAArrowFromLeft => "\uF343";

        #endregion

        #region FAArrowFromRight - Js

        public static string FAArrowFromRight => "\uF344";

        #endregion

        #region FAArrowFromTop - Js

        public static string FAArrowFromTop => "\uF345";

        #endregion

        #region FAArrowLeft - Js

        public static string FAArrowLeft => "\uF060";

        #endregion

        #region FAArrowRight - Js

        public static string FAArrowRight => "\uF061";

        #endregion

        #region FAArrowSquareDown - Js

        /// <summary>
        /// Square arrows take F339 to F33C in name order Down, Left, Right, Up.
        /// </summary>
        public static string FAArrowSquareDown => "\uF339";

        #endregion

        #region FAArrowSquareLeft - Js

        public static string FAArrowSquareLeft => "\uF33A";

        #endregion

        #region FAArrowSquareRight - Js

        public static string FAArrowSquareRight => "\uF33B";

        #endregion

        #region FAArrowSquareUp - Js

        public static string FAArrowSquareUp => "\uF33C";

        #endregion

        #region FAArrowToBottom - Js

        /// <summary>
        /// The "to" arrows use F33D (Bottom), F33E (Left), F340 (Right) and F341 (Top).
        /// </summary>
        public static string FAArrowToBottom => "\uF33D";

        #endregion

        #region FAArrowToLeft - Js

        public static string FAArrowToLeft => "\uF33E";

        #endregion

        #region FAArrowToRight - Js

        public static string FAArrowToRight => "\uF340";

        #endregion

        #region FAArrowToTop - Js

        public static string FAArrowToTop => "\uF341";

        #endregion

        #region FAArrowUp - Js

        public static string FAArrowUp => "\uF062";

        #endregion

        #region FAArrows - Js

        /// <summary>
        /// FAArrowsV is F07D and FAArrowsH is F07E, so the vertical form is one below the
        /// horizontal. The Alt pair runs the other way: H at F337 and V at F338.
        /// </summary>
        public static string FAArrows => "\uF047";

        #endregion

        #region FAArrowsAlt - Js

        public static string FAArrowsAlt => "\uF0B2";

        #endregion

        #region FAArrowsAltH - Js

        public static string FAArrowsAltH => "\uF337";

        #endregion

        #region FAArrowsAltV - Js

        public static string FAArrowsAltV => "\uF338";

        #endregion

        #region FAArrowsH - Js

        public static string FAArrowsH => "\uF07E";

        #endregion

        #region FAArrowsV - Js

        public static string FAArrowsV => "\uF07D";

        #endregion

        #region FAAssistiveListeningSystems - Js

        public static string FAAssistiveListeningSystems => "\uF2A2";

        #endregion

        #region FAAsterisk - Js

        public static string FAAsterisk => "\uF069";

        #endregion

        #region FAAt - Js

        public static string FAAt => "\uF1FA";

        #endregion

        #region FAAtlas - Js

        public static string FAAtlas => "\uF558";

        #endregion

        #region FAAtom - Js

        public static string FAAtom => "\uF5D2";

        #endregion

        #region FAAtomAlt - Js

        public static string FAAtomAlt => "\uF5D3";

        #endregion

        #region FAAudioDescription - Js

        public static string FAAudioDescription => "\uF29E";

        #endregion

        #region FAAward - Js

        public static string FAAward => "\uF559";

        #endregion

        #region FAAxe - Js

        public static string FAAxe => "\uF6B2";

        #endregion

        #region FAAxeBattle - Js

        public static string FAAxeBattle => "\uF6B3";

        #endregion

        #region FABaby - Js

        public static string FABaby => "\uF77C";

        #endregion

        #region FABabyCarriage - Js

        public static string FABabyCarriage => "\uF77D";

        #endregion

        #region FABackpack - Js

        public static string FABackpack => "\uF5D4";

        #endregion

        #region FABackspace - Js

        public static string FABackspace => "\uF55A";

        #endregion

        #region FABackward - Js

        public static string FABackward => "\uF04A";

        #endregion

        #region FABacon - Js

        public static string FABacon => "\uF7E5";

        #endregion

        #region FABadge - Js

        public static string FABadge => "\uF335";

        #endregion

        #region FABadgeCheck - Js

        public static string FABadgeCheck => "\uF336";

        #endregion

        #region FABadgeDollar - Js

        public static string FABadgeDollar => "\uF645";

        #endregion

        #region FABadgePercent - Js

        public static string FABadgePercent => "\uF646";

        #endregion

        #region FABadgeSheriff - Js

        public static string FABadgeSheriff => "\uF8A2";

        #endregion

        #region FABadgerHoney - Js

        public static string FABadgerHoney => "\uF6B4";

        #endregion

        #region FABagsShopping - Js

        public static string FABagsShopping => "\uF847";

        #endregion

        #region FABahai - Js

        public static string FABahai => "\uF666";

        #endregion

        #region FABalanceScale - Js

        public static string FABalanceScale => "\uF24E";

        #endregion

        #region FABalanceScaleLeft - Js

        public static string FABalanceScaleLeft => "\uF515";

        #endregion

        #region FABalanceScaleRight - Js

        public static string FABalanceScaleRight => "\uF516";

        #endregion

        #region FABallPile - Js

        public static string FABallPile => "\uF77E";

        #endregion

        #region FABallot - Js

        public static string FABallot => "\uF732";

        #endregion

        #region FABallotCheck - Js

        public static string FABallotCheck => "\uF733";

        #endregion

        #region FABan - Js

        public static string FABan => "\uF05E";

        #endregion

        #region FABandAid - Js

        public static string FABandAid => "\uF462";

        #endregion

        #region FABanjo - Js

        public static string FABanjo => "\uF8A3";

        #endregion

        #region FABarcode - Js

        public static string FABarcode => "\uF02A";

        #endregion

        #region FABarcodeAlt - Js

        public static string FABarcodeAlt => "\uF463";

        #endregion

        #region FABarcodeRead - Js

        public static string FABarcodeRead => "\uF464";

        #endregion

        #region FABarcodeScan - Js

        public static string FABarcodeScan => "\uF465";

        #endregion

        #region FABars - Js

        public static string FABars => "\uF0C9";

        #endregion

        #region FABaseball - Js

        public static string FABaseball => "\uF432";

        #endregion

        #region FABaseballBall - Js

        public static string FABaseballBall => "\uF433";

        #endregion

        #region FABasketballBall - Js

        public static string FABasketballBall => "\uF434";

        #endregion

        #region FABasketballHoop - Js

        public static string FABasketballHoop => "\uF435";

        #endregion

        #region FABat - Js

        public static string FABat => "\uF6B5";

        #endregion

        #region FABath - Js

        public static string FABath => "\uF2CD";

        #endregion

        #region FABatteryBolt - Js

        /// <summary>
        /// BatteryBolt (F376) and BatterySlash (F377) are paired codes apart from the charge levels
        /// that follow.
        /// </summary>
        public static string FABatteryBolt => "\uF376";

        #endregion

        #region FABatteryEmpty - Js

        /// <summary>
        /// Charge levels run upward in code as the charge falls: Full F240, ThreeQuarters F241,
        /// Half F242, Quarter F243, Empty F244. A level index from full (0) to empty (4) therefore
        /// maps to 0xF240 plus the index; half is 0xF240 + 2 = F242.
        /// </summary>
        public static string FABatteryEmpty => "\uF244";

        #endregion

        #region FABatteryFull - Js

        public static string FABatteryFull => "\uF240";

        #endregion

        #region FABatteryHalf - Js

        public static string FABatteryHalf => "\uF242";

        #endregion

        #region FABatteryQuarter - Js

        public static string FABatteryQuarter => "\uF243";

        #endregion

        #region FABatterySlash - Js

        public static string FABatterySlash => "\uF377";

        #endregion

        #region FABatteryThreeQuarters - Js

        public static string FABatteryThreeQuarters => "\uF241";

        #endregion

        #region FABed - Js

        /// <summary>
        /// FABed at F236 is apart from the three bed variants, which take F8F7 to F8F9 in name
        /// order Alt, Bunk, Empty.
        /// </summary>
        public static string FABed => "\uF236";

        #endregion

        #region FABedAlt - Js

        public static string FABedAlt => "\uF8F7";

        #endregion

        #region FABedBunk - Js

        public static string FABedBunk => "\uF8F8";

        #endregion

        #region FABedEmpty - Js

        public static string FABedEmpty => "\uF8F9";

        #endregion
        
        #region FABeer - Js

        public static string FABeer => "\uF0FC";

        #endregion

        #region FABell - Js

        /// <summary>
        /// Bell values are spread out: plain F0F3, Slash F1F6, Exclamation F848, Plus F849, On
        /// F8FA. The two school bells sit together at F5D5 and F5D6.
        /// </summary>
        public static string FABell => "\uF0F3";

        #endregion

        #region FABellExclamation - Js

        public static string FABellExclamation => "\uF848";

        #endregion

        #region FABellOn - Js

        public static string FABellOn => "\uF8FA";

        #endregion

        #region FABellPlus - Js

        public static string FABellPlus => "\uF849";

        #endregion

        #region FABellSchool - Js

        public static string FABellSchool => "\uF5D5";

        #endregion

        #region FABellSchoolSlash - Js

        public static string FABellSchoolSlash => "\uF5D6";

        #endregion

        #region FABellSlash - Js

        public static string FABellSlash => "\uF1F6";

        #endregion

        #region FABells - Js

        public static string FABells => "\uF77F";

        #endregion

        #region FABetamax - Js

        public static string FABetamax => "\uF8A4";

        #endregion

        #region FABezierCurve - Js

        public static string FABezierCurve => "\uF55B";

        #endregion

        #region FABible - Js

        public static string FABible => "\uF647";

        #endregion

        #region FABicycle - Js

        public static string FABicycle => "\uF206";

        #endregion

        #region FABiking - Js

        public static string FABiking => "\uF84A";

        #endregion

        #region FABikingMountain - Js

        public static string FABikingMountain => "\uF84B";

        #endregion

        #region FABinoculars - Js

        public static string FABinoculars => "\uF1E5";

        #endregion

        #region FABiohazard - Js

        public static string FABiohazard => "\uF780";

        #endregion

        #region FABirthdayCake - Js

        public static string FABirthdayCake => "\uF1FD";

        #endregion

        #region FABlanket - Js

        public static string FABlanket => "\uF498";

        #endregion

        #region FABlender - Js

        public static string FABlender => "\uF517";

        #endregion

        #region FABlenderPhone - Js

        public static string FABlenderPhone => "\uF6B6";

        #endregion

        #region FABlind - Js

        public static string FABlind => "\uF29D";

        #endregion
        
        #region FABlinds - Js

        /// <summary>
        /// The three blinds entries take F8FB to F8FD in name order. They continue the F8F7 to F8FA
        /// values used by the bed variants and FABellOn.
        /// </summary>
        public static string FABlinds => "\uF8FB";

        #endregion

        #region FABlindsOpen - Js

        public static string FABlindsOpen => "\uF8FC";

        #endregion

        #region FABlindsRaised - Js

        public static string FABlindsRaised => "\uF8FD";

        #endregion

        #region FABlog - Js

        public static string FABlog => "\uF781";

        #endregion

        #region FABold - Js

        public static string FABold => "\uF032";

        #endregion

        #region FABolt - Js

        public static string FABolt => "\uF0E7";

        #endregion

        #region FABomb - Js

        public static string FABomb => "\uF1E2";

        #endregion

        #region FABone - Js

        public static string FABone => "\uF5D7";

        #endregion

        #region FABoneBreak - Js

        public static string FABoneBreak => "\uF5D8";

        #endregion

        #region FABong - Js

        public static string FABong => "\uF55C";

        #endregion

        #region FABook - Js

        /// <summary>
        /// Book entries do not form one run. FABook is F02D, and Alt F5D9, Reader F5DA and FABooks
        /// F5DB are consecutive. The medical, dead, heart, spells and user variants each have their
        /// own code.
        /// </summary>
        public static string FABook => "\uF02D";

        #endregion

        #region FABookAlt - Js

        public static string FABookAlt => "\uF5D9";

        #endregion

        #region FABookDead - Js

        public static string FABookDead => "\uF6B7";

        #endregion

        #region FABookHeart - Js

        public static string FABookHeart => "\uF499";

        #endregion

        #region FABookMedical - Js

        public static string FABookMedical => "\uF7E6";

        #endregion

        #region FABookOpen - Js

        public static string FABookOpen => "\uF518";

        #endregion

        #region FABookReader - Js

        public static string FABookReader => "\uF5DA";

        #endregion

        #region FABookSpells - Js

        public static string FABookSpells => "\uF6B8";

        #endregion

        #region FABookUser - Js

        public static string FABookUser => "\uF7E7";

        #endregion

        #region FABookmark - Js

        public static string FABookmark => "\uF02E";

        #endregion

        #region FABooks - Js

        public static string FABooks => "\uF5DB";

        #endregion

        #region FABooksMedical - Js

        public static string FABooksMedical => "\uF7E8";

        #endregion

        #region FABoombox - Js

        public static string FABoombox => "\uF8A5";

        #endregion

        #region FABoot - Js

        public static string FABoot => "\uF782";

        #endregion

        #region FABoothCurtain - Js

        public static string FABoothCurtain => "\uF734";

        #endregion

        #region FABorderAll - Js

        /// <summary>
        /// The border entries run F84C to F855 in name order: All, Bottom, Inner, Left, None,
        /// Outer, Right, Style, StyleAlt, Top. CenterH and CenterV are the exceptions at F89C and
        /// F89D.
        /// </summary>
        public static string FABorderAll => "\uF84C";

        #endregion

        #region FABorderBottom - Js

        public static string FABorderBottom => "\uF84D";

        #endregion

        #region FABorderCenterH - Js

        public static string FABorderCenterH => "\uF89C";

        #endregion

        #region FABorderCenterV - Js

        public static string FABorderCenterV => "\uF89D";

        #endregion

        #region FABorderInner - Js

        public static string FABorderInner => "\uF84E";

        #endregion

        #region FABorderLeft - Js

        public static string FABorderLeft => "\uF84F";

        #endregion

        #region FABorderNone - Js

        public static string FABorderNone => "\uF850";

        #endregion

        #region FABorderOuter - Js

        public static string FABorderOuter => "\uF851";

        #endregion

        #region FABorderRight - Js

        public static string FABorderRight => "\uF852";

        #endregion

        #region FABorderStyle - Js

        public static string FABorderStyle => "\uF853";

        #endregion

        #region FABorderStyleAlt - Js

        public static string FABorderStyleAlt => "\uF854";

        #endregion

        #region FABorderTop - Js

        public static string FABorderTop => "\uF855";

        #endregion

        #region FABowArrow - Js

        public static string FABowArrow => "\uF6B9";

        #endregion

        #region FABowlingBall - Js

        public static string FABowlingBall => "\uF436";

        #endregion

        #region FABowlingPins - Js

        public static string FABowlingPins => "\uF437";

        #endregion

        #region FABox - Js

        /// <summary>
        /// The plain FABox is F466 and FABoxCheck F467. Alt, Fragile, Full, Heart, Open, Up and Usd
        /// fill F49A to F4A0 in name order, and FABoxesAlt follows at F4A1.
        /// </summary>
        public static string FABox => "\uF466";

        #endregion

        #region FABoxAlt - Js

        public static string FABoxAlt => "\uF49A";

        #endregion

        #region FABoxBallot - Js

        public static string FABoxBallot => "\uF735";

        #endregion

        #region FABoxCheck - Js

        public static string FABoxCheck => "\uF467";

        #endregion

        #region FABoxFragile - Js

        public static string FABoxFragile => "\uF49B";

        #endregion

        #region FABoxFull - Js

        public static string FABoxFull => "\uF49C";

        #endregion

        #region FABoxHeart - Js

        public static string FABoxHeart => "\uF49D";

        #endregion

        #region FABoxOpen - Js

        public static string FABoxOpen => "\uF49E";

        #endregion

        #region FABoxUp - Js

        public static string FABoxUp => "\uF49F";

        #endregion

        #region FABoxUsd - Js

        public static string FABoxUsd => "\uF4A0";

        #endregion

        #region FABoxes - Js

        public static string FABoxes => "\uF468";

        #endregion

        #region FABoxesAlt - Js

        public static string FABoxesAlt => "\uF4A1";

        #endregion

        #region FABoxingGlove - Js

        public static string FABoxingGlove => "\uF438";

        #endregion

        #region FABrackets - Js

        public static string FABrackets => "\uF7E9";

        #endregion

        #region FABracketsCurly - Js

        public static string FABracketsCurly => "\uF7EA";

        #endregion

        #region FABraille - Js

        public static string FABraille => "\uF2A1";

        #endregion

        #region FABrain - Js

        public static string FABrain => "\uF5DC";

        #endregion

        #region FABreadLoaf - Js

        public static string FABreadLoaf => "\uF7EB";

        #endregion

        #region FABreadSlice - Js

        public static string FABreadSlice => "\uF7EC";

        #endregion

        #region FABriefcase - Js

        public static string FABriefcase => "\uF0B1";

        #endregion

        #region FABriefcaseMedical - Js

        public static string FABriefcaseMedical => "\uF469";

        #endregion

        #region FABringForward - Js

        public static string FABringForward => "\uF856";

        #endregion

        #region FABringFront - Js

        public static string FABringFront => "\uF857";

        #endregion

        #region FABroadcastTower - Js

        public static string FABroadcastTower => "\uF519";

        #endregion

        #region FABroom - Js

        public static string FABroom => "\uF51A";

        #endregion

        #region FABrowser - Js

        public static string FABrowser => "\uF37E";

        #endregion

        #region FABrush - Js

        public static string FABrush => "\uF55D";

        #endregion

        #region FABug - Js

        public static string FABug => "\uF188";

        #endregion

        #region FABuilding - Js

        public static string FABuilding => "\uF1AD";

        #endregion

        #region FABullhorn - Js

        public static string FABullhorn => "\uF0A1";

        #endregion

        #region FABullseye - Js

        public static string FABullseye => "\uF140";

        #endregion

        #region FABullseyeArrow - Js

        public static string FABullseyeArrow => "\uF648";

        #endregion

        #region FABullseyePointer - Js

        public static string FABullseyePointer => "\uF649";

        #endregion

        #region FABurgerSoda - Js

        public static string FABurgerSoda => "\uF858";

        #endregion

        #region FABurn - Js

        public static string FABurn => "\uF46A";

        #endregion

        #region FABurrito - Js

        public static string FABurrito => "\uF7ED";

        #endregion

        #region FABus - Js

        public static string FABus => "\uF207";

        #endregion

        #region FABusAlt - Js

        public static string FABusAlt => "\uF55E";

        #endregion

        #region FABusSchool - Js

        public static string FABusSchool => "\uF5DD";

        #endregion

        #region FABusinessTime - Js

        public static string FABusinessTime => "\uF64A";

        #endregion

        #region FACabinetFiling - Js

        public static string FACabinetFiling => "\uF64B";

        #endregion

        #region FACactus - Js

        public static string FACactus => "\uF8A7";

        #endregion

        #region FACalculator - Js

        public static string FACalculator => "\uF1EC";

        #endregion

        #region FACalculatorAlt - Js

        public static string FACalculatorAlt => "\uF64C";

        #endregion

        #region FACalendar - Js

        /// <summary>
        /// FACalendarAlt (F073) has a lower code than plain FACalendar (F133). Plus, Minus, Times
        /// and Check take F271 to F274 in that order, not in name order. Edit and Exclamation sit
        /// at F333 and F334.
        /// </summary>
        public static string FACalendar => "\uF133";

        #endregion

        #region FACalendarAlt - Js

        public static string FACalendarAlt => "\uF073";

        #endregion

        #region FACalendarCheck - Js

        public static string FACalendarCheck => "\uF274";

        #endregion

        #region FACalendarDay - Js

        public static string FACalendarDay => "\uF783";

        #endregion

        #region FACalendarEdit - Js

        public static string FACalendarEdit => "\uF333";

        #endregion

        #region FACalendarExclamation - Js

        public static string FACalendarExclamation => "\uF334";

        #endregion

        #region FACalendarMinus - Js

        public static string FACalendarMinus => "\uF272";

        #endregion

        #region FACalendarPlus - Js

        public static string FACalendarPlus => "\uF271";

        #endregion

        #region FACalendarStar - Js

        public static string FACalendarStar => "\uF736";

        #endregion

        #region FACalendarTimes - Js

        public static string FACalendarTimes => "\uF273";

        #endregion

        #region FACalendarWeek - Js

        public static string FACalendarWeek => "\uF784";

        #endregion

        #region FACamcorder - Js

        public static string FACamcorder => "\uF8A8";

        #endregion

        #region FACamera - Js

        /// <summary>
        /// The camera variants have no common run: plain F030, Retro F083, Alt F332, with Movie,
        /// Polaroid and Home in the F8xx range.
        /// </summary>
        public static string FACamera => "\uF030";

        #endregion

        #region FACameraAlt - Js

        public static string FACameraAlt => "\uF332";

        #endregion

        #region FACameraHome - Js

        public static string FACameraHome => "\uF8FE";

        #endregion

        #region FACameraMovie - Js

        public static string FACameraMovie => "\uF8A9";

        #endregion

        #region FACameraPolaroid - Js

        public static string FACameraPolaroid => "\uF8AA";

        #endregion

        #region FACameraRetro - Js

        public static string FACameraRetro => "\uF083";

        #endregion

        #region FACampfire - Js

        public static string FACampfire => "\uF6BA";

        #endregion

        #region FACampground - Js

        public static string FACampground => "\uF6BB";

        #endregion

        #region FACandleHolder - Js

        public static string FACandleHolder => "\uF6BC";

        #endregion

        #region FACandyCane - Js

        public static string FACandyCane => "\uF786";

        #endregion

        #region FACandyCorn - Js

        public static string FACandyCorn => "\uF6BD";

        #endregion

        #region FACannabis - Js

        public static string FACannabis => "\uF55F";

        #endregion

        #region FACapsules - Js

        public static string FACapsules => "\uF46B";

        #endregion

        #region FACar - Js

        /// <summary>
        /// FACar is F1B9, while Alt, Battery, Bump, Crash, Garage, Mechanic, Side, Tilt and Wash
        /// fill F5DE to F5E6 in name order. Building, Bus and FACars form a second run, F859 to
        /// F85B.
        /// </summary>
        public static string FACar => "\uF1B9";

        #endregion

        #region FACarAlt - Js

        public static string FACarAlt => "\uF5DE";

        #endregion

        #region FACarBattery - Js

        public static string FACarBattery => "\uF5DF";

        #endregion

        #region FACarBuilding - Js

        public static string FACarBuilding => "\uF859";

        #endregion

        #region FACarBump - Js

        public static string FACarBump => "\uF5E0";

        #endregion

        #region FACarBus - Js

        public static string FACarBus => "\uF85A";

        #endregion

        #region FACarCrash - Js

        public static string FACarCrash => "\uF5E1";

        #endregion

        #region FACarGarage - Js

        public static string FACarGarage => "\uF5E2";

        #endregion

        #region FACarMechanic - Js

        public static string FACarMechanic => "\uF5E3";

        #endregion

        #region FACarSide - Js

        public static string FACarSide => "\uF5E4";

        #endregion

        #region FACarTilt - Js

        public static string FACarTilt => "\uF5E5";

        #endregion

        #region FACarWash - Js

        public static string FACarWash => "\uF5E6";

        #endregion

        #region FACaravan - Js

        public static string FACaravan => "\uF8FF";

        #endregion

        #region FACaravanAlt - Js

        public static string FACaravanAlt => "\uF900";

        #endregion

        #region FACaretCircleDown - Js

        /// <summary>
        /// Caret circles use F32D (Down), F32E (Left), F330 (Right) and F331 (Up).
        /// </summary>
        public static string FACaretCircleDown => "\uF32D";

        #endregion

        #region FACaretCircleLeft - Js

        public static string FACaretCircleLeft => "\uF32E";

        #endregion

        #region FACaretCircleRight - Js

        public static string FACaretCircleRight => "\uF330";

        #endregion

        #region FACaretCircleUp - Js

        public static string FACaretCircleUp => "\uF331";

        #endregion

        #region FACaretDown - Js

        /// <summary>
        /// Plain carets run F0D7 (Down), F0D8 (Up), F0D9 (Left) and F0DA (Right), so code order
        /// here is down, up, left, right.
        /// </summary>
        public static string FACaretDown => "\uF0D7";

        #endregion

        #region FACaretLeft - Js

        public static string FACaretLeft => "\uF0D9";

        #endregion

        #region FACaretRight - Js

        public static string FACaretRight => "\uF0DA";

        #endregion

        #region FACaretSquareDown - Js

        /// <summary>
        /// The caret squares use F150 (Down), F151 (Up) and F152 (Right). The left square stands
        /// apart at F191.
        /// </summary>
        public static string FACaretSquareDown => "\uF150";

        #endregion

        #region FACaretSquareLeft - Js

        public static string FACaretSquareLeft => "\uF191";

        #endregion

        #region FACaretSquareRight - Js

        public static string FACaretSquareRight => "\uF152";

        #endregion

        #region FACaretSquareUp - Js

        public static string FACaretSquareUp => "\uF151";

        #endregion

        #region FACaretUp - Js

        public static string FACaretUp => "\uF0D8";

        #endregion

        #region FACarrot - Js

        public static string FACarrot => "\uF787";

        #endregion

        #region FACars - Js

        public static string FACars => "\uF85B";

        #endregion

        #region FACartArrowDown - Js

        public static string FACartArrowDown => "\uF218";

        #endregion

        #region FACartPlus - Js

        public static string FACartPlus => "\uF217";

        #endregion

        #region FACashRegister - Js

        public static string FACashRegister => "\uF788";

        #endregion

        #region FACassetteTape - Js

        public static string FACassetteTape => "\uF8AB";

        #endregion

        #region FACat - Js

        public static string FACat => "\uF6BE";

        #endregion

        #region FACatSpace - Js

        public static string FACatSpace => "\uF901";

        #endregion

        #region FACauldron - Js

        public static string FACauldron => "\uF6BF";

        #endregion

        #region FACctv - Js

        public static string FACctv => "\uF8AC";

        #endregion

        #region FACertificate - Js

        public static string FACertificate => "\uF0A3";

        #endregion

        #region FAChair - Js

        public static string FAChair => "\uF6C0";

        #endregion

        #region FAChairOffice - Js

        public static string FAChairOffice => "\uF6C1";

        #endregion

        #region FAChalkboard - Js

        public static string FAChalkboard => "\uF51B";

        #endregion

        #region FAChalkboardTeacher - Js

        public static string FAChalkboardTeacher => "\uF51C";

        #endregion

        #region FAChargingStation - Js

        public static string FAChargingStation => "\uF5E7";

        #endregion

        #region FAChartArea - Js

        /// <summary>
        /// Chart entries are split: Area F1FE, Bar F080, Line F201, Pie F200. LineDown, PieAlt,
        /// Network and Scatter sit in the F64D to F7EE range.
        /// </summary>
        public static string FAChartArea => "\uF1FE";

        #endregion

        #region FAChartBar - Js

        public static string FAChartBar => "\uF080";

        #endregion

        #region FAChartLine - Js

        public static string FAChartLine => "\uF201";

        #endregion

        #region FAChartLineDown - Js

        public static string FAChartLineDown => "\uF64D";

        #endregion

        #region FAChartNetwork - Js

        public static string FAChartNetwork => "\uF78A";

        #endregion

        #region FAChartPie - Js

        public static string FAChartPie => "\uF200";

        #endregion

        #region FAChartPieAlt - Js

        public static string FAChartPieAlt => "\uF64E";

        #endregion

        #region FAChartScatter - Js

        public static string FAChartScatter => "\uF7EE";

        #endregion

        #region FACheck - Js

        /// <summary>
        /// The check family is scattered: plain F00C, Circle F058, Square F14A, Double F560.
        /// </summary>
        public static string FACheck => "\uF00C";

        #endregion

        #region FACheckCircle - Js

        public static string FACheckCircle => "\uF058";

        #endregion

        #region FACheckDouble - Js

        public static string FACheckDouble => "\uF560";

        #endregion

        #region FACheckSquare - Js

        public static string FACheckSquare => "\uF14A";

        #endregion

        #region FACheese - Js

        public static string FACheese => "\uF7EF";

        #endregion

        #region FACheeseSwiss - Js

        public static string FACheeseSwiss => "\uF7F0";

        #endregion

        #region FACheeseburger - Js

        public static string FACheeseburger => "\uF7F1";

        #endregion
        
        #region FAChess - Js

        /// <summary>
        /// All sixteen chess entries take one run from F439 to F448 in name order, with each Alt
        /// form directly after its base piece. For example Bishop is F43A and BishopAlt F43B, and
        /// Rook is F447 and RookAlt F448.
        /// </summary>
        public static string FAChess => "\uF439";

        #endregion

        #region FAChessBishop - Js

        public static string FAChessBishop => "\uF43A";

        #endregion

        #region FAChessBishopAlt - Js

        public static string FAChessBishopAlt => "\uF43B";

        #endregion

        #region FAChessBoard - Js

        public static string FAChessBoard => "\uF43C";

        #endregion

        #region FAChessClock - Js

        public static string FAChessClock => "\uF43D";

        #endregion

        #region FAChessClockAlt - Js

        public static string FAChessClockAlt => "\uF43E";

        #endregion

        #region FAChessKing - Js

        public static string FAChessKing => "\uF43F";

        #endregion

        #region FAChessKingAlt - Js

        public static string FAChessKingAlt => "\uF440";

        #endregion

        #region FAChessKnight - Js

        public static string FAChessKnight => "\uF441";

        #endregion

        #region FAChessKnightAlt - Js

        public static string FAChessKnightAlt => "\uF442";

        #endregion

        #region FAChessPawn - Js

        public static string FAChessPawn => "\uF443";

        #endregion

        #region FAChessPawnAlt - Js

        public static string FAChessPawnAlt => "\uF444";

        #endregion

        #region FAChessQueen - Js

        public static string FAChessQueen => "\uF445";

        #endregion

        #region FAChessQueenAlt - Js

        public static string FAChessQueenAlt => "\uF446";

        #endregion

        #region FAChessRook - Js

        public static string FAChessRook => "\uF447";

        #endregion

        #region FAChessRookAlt - Js

        public static string FAChessRookAlt => "\uF448";

        #endregion

        #region FAChevronCircleDown - Js

        /// <summary>
        /// Chevron circles run F137 (Left), F138 (Right), F139 (Up) and F13A (Down). This is the
        /// left, right, up, down pattern again, so Down is highest despite being listed first.
        /// </summary>
        public static string FAChevronCircleDown => "\uF13A";

        #endregion

        #region FAChevronCircleLeft - Js

        public static string FAChevronCircleLeft => "\uF137";

        #endregion

        #region FAChevronCircleRight - Js

        public static string FAChevronCircleRight => "\uF138";

        #endregion

        #region FAChevronCircleUp - Js

        public static string FAChevronCircleUp => "\uF139";

        #endregion

        #region FAChevronDoubleDown - Js

        /// <summary>
        /// Double chevrons take F322 to F325 in name order: Down, Left, Right, Up.
        /// </summary>
        public static string FAChevronDoubleDown => "\uF322";

        #endregion

        #region FAChevronDoubleLeft - Js

        public static string FAChevronDoubleLeft => "\uF323";

        #endregion

        #region FAChevronDoubleRight - Js

        public static string FAChevronDoubleRight => "\uF324";

        #endregion

        #region FAChevronDoubleUp - Js

        public static string FAChevronDoubleUp => "\uF325";

        #endregion

        #region FAChevronDown - Js

        /// <summary>
        /// Plain chevrons: Left F053, Right F054, Up F077, Down F078. Left and right are adjacent,
        /// and so are up and down, but the two pairs are far apart.
        /// </summary>
        public static string FAChevronDown => "\uF078";

        #endregion

        #region FAChevronLeft - Js

        public static string FAChevronLeft => "\uF053";

        #endregion

        #region FAChevronRight - Js

        public static string FAChevronRight => "\uF054";

        #endregion

        #region FAChevronSquareDown - Js

        /// <summary>
        /// Chevron squares take F329 to F32C in name order: Down, Left, Right, Up. They sit just
        /// after the double chevrons at F322 to F325.
        /// </summary>
        public static string FAChevronSquareDown => "\uF329";

        #endregion

        #region FAChevronSquareLeft - Js

        public static string FAChevronSquareLeft => "\uF32A";

        #endregion

        #region FAChevronSquareRight - Js

        public static string FAChevronSquareRight => "\uF32B";

        #endregion

        #region FAChevronSquareUp - Js

        public static string FAChevronSquareUp => "\uF32C";

        #endregion

        #region FAChevronUp - Js

        public static string FAChevronUp => "\uF077";

        #endregion

        #region FAChild - Js

        public static string FAChild => "\uF1AE";

        #endregion

        #region FAChimney - Js

        public static string FAChimney => "\uF78B";

        #endregion

        #region FAChurch - Js

        public static string FAChurch => "\uF51D";

        #endregion

        #region FACircle - Js

        public static string FACircle => "\uF111";

        #endregion

        #region FACircleNotch - Js

        public static string FACircleNotch => "\uF1CE";

        #endregion

        #region FACity - Js

        public static string FACity => "\uF64F";

        #endregion

        #region FAClarinet - Js

        public static string FAClarinet => "\uF8AD";

        #endregion

        #region FAClawMarks - Js

        public static string FAClawMarks => "\uF6C2";

        #endregion

        #region FAClinicMedical - Js

        public static string FAClinicMedical => "\uF7F2";

        #endregion

        #region FAClipboard - Js

        /// <summary>
        /// FAClipboard is F328, CheckF46C and List F46D. Prescription, ListCheck and User have
        /// their own codes.
        /// </summary>
        public static string FAClipboard => "\uF328";

        #endregion

        #region FAClipboardCheck - Js

        public static string FAClipboardCheck => "\uF46C";

        #endregion

        #region FAClipboardList - Js

        public static string FAClipboardList => "\uF46D";

        #endregion

        #region FAClipboardListCheck - Js

        public static string FAClipboardListCheck => "\uF737";

        #endregion

        #region FAClipboardPrescription - Js

        public static string FAClipboardPrescription => "\uF5E8";

        #endregion

        #region FAClipboardUser - Js

        public static string FAClipboardUser => "\uF7F3";

        #endregion
        
        #region FAClock - Js

        public static string FAClock => "\uF017";

        #endregion

        #region FAClone - Js

        public static string FAClone => "\uF24D";

        #endregion

        #region FAClosedCaptioning - Js

        public static string FAClosedCaptioning => "\uF20A";

        #endregion

        #region FACloud - Js

        /// <summary>
        /// Download and Upload are adjacent at F0ED and F0EE, and their Alt forms are adjacent at
        /// F381 and F382.
        /// </summary>
        public static string FACloud => "\uF0C2";

        #endregion

        #region FACloudDownload - Js

        public static string FACloudDownload => "\uF0ED";

        #endregion

        #region FACloudDownloadAlt - Js

        public static string FACloudDownloadAlt => "\uF381";

        #endregion

        #region FACloudDrizzle - Js

        /// <summary>
        /// Drizzle through SunRain take F738 to F743, and the three FAClouds entries continue at
        /// F744 to F746, all in name order. CloudMoon (F6C3), CloudSun (F6C4) and CloudMusic (F8AE)
        /// fall outside that run.
        /// </summary>
        public static string FACloudDrizzle => "\uF738";

        #endregion

        #region FACloudHail - Js

        public static string FACloudHail => "\uF739";

        #endregion

        #region FACloudHailMixed - Js

        public static string FACloudHailMixed => "\uF73A";

        #endregion

        #region FACloudMeatball - Js

        public static string FACloudMeatball => "\uF73B";

        #endregion

        #region FACloudMoon - Js

        public static string FACloudMoon => "\uF6C3";

        #endregion

        #region FACloudMoonRain - Js

        public static string FACloudMoonRain => "\uF73C";

        #endregion

        #region FACloudMusic - Js

        public static string FACloudMusic => "\uF8AE";

        #endregion

        #region FACloudRain - Js

        public static string FACloudRain => "\uF73D";

        #endregion

        #region FACloudRainbow - Js

        public static string FACloudRainbow => "\uF73E";

        #endregion

        #region FACloudShowers - Js

        public static string FACloudShowers => "\uF73F";

        #endregion

        #region FACloudShowersHeavy - Js

        public static string FACloudShowersHeavy => "\uF740";

        #endregion

        #region FACloudSleet - Js

        public static string FACloudSleet => "\uF741";

        #endregion

        #region FACloudSnow - Js

        public static string FACloudSnow => "\uF742";

        #endregion

        #region FACloudSun - Js

        public static string FACloudSun => "\uF6C4";

        #endregion

        #region FACloudSunRain - Js

        public static string FACloudSunRain => "\uF743";

        #endregion

        #region FACloudUpload - Js

        public static string FACloudUpload => "\uF0EE";

        #endregion

        #region FACloudUploadAlt - Js

        public static string FACloudUploadAlt => "\uF382";

        #endregion

        #region FAClouds - Js

        public static string FAClouds => "\uF744";

        #endregion

        #region FACloudsMoon - Js

        public static string FACloudsMoon => "\uF745";

        #endregion

        #region FACloudsSun - Js

        public static string FACloudsSun => "\uF746";

        #endregion

        #region FAClub - Js

        public static string FAClub => "\uF327";

        #endregion

        #region FACocktail - Js

        public static string FACocktail => "\uF561";

        #endregion

        #region FACode - Js

        public static string FACode => "\uF121";

        #endregion

        #region FACodeBranch - Js

        public static string FACodeBranch => "\uF126";

        #endregion

        #region FACodeCommit - Js

        public static string FACodeCommit => "\uF386";

        #endregion

        #region FACodeMerge - Js

        public static string FACodeMerge => "\uF387";

        #endregion

        #region FACoffee - Js

        public static string FACoffee => "\uF0F4";

        #endregion

        #region FACoffeePot - Js

        public static string FACoffeePot => "\uF902";

        #endregion

        #region FACoffeeTogo - Js

        public static string FACoffeeTogo => "\uF6C5";

        #endregion

        #region FACoffin - Js

        public static string FACoffin => "\uF6C6";

        #endregion

        #region FACoffinCross - Js

        public static string FACoffinCross => "\uF951";

        #endregion

        #region FACog - Js

        /// <summary>
        /// FACog is F013 and the plural FACogs is F085. Plural entries here do not follow their
        /// singular by a fixed offset.
        /// </summary>
        public static string FACog => "\uF013";

        #endregion

        #region FACogs - Js

        public static string FACogs => "\uF085";

        #endregion

        #region FACoin - Js

        public static string FACoin => "\uF85C";

        #endregion

        #region FACoins - Js

        public static string FACoins => "\uF51E";

        #endregion

        #region FAColumns - Js

        public static string FAColumns => "\uF0DB";

        #endregion

        #region FAComet - Js

        public static string FAComet => "\uF903";

        #endregion

        #region FAComment - Js

        /// <summary>
        /// FAComment (F075) and FACommentAlt (F27A) are the base forms of the two modifier families
        /// that follow. FAComments is F086.
        /// </summary>
        public static string FAComment => "\uF075";

        #endregion

        #region FACommentAlt - Js

        public static string FACommentAlt => "\uF27A";

        #endregion

        #region FACommentAltCheck - Js

        /// <summary>
        /// Alt comment modifiers Check, Dots, Edit, Exclamation, Lines, Minus, Plus, Slash, Smile
        /// and Times take F4A2 to F4AB in name order. Dollar (F650), Medical (F7F4) and Music
        /// (F8AF) fall outside the run.
        /// </summary>
        public static string FACommentAltCheck => "\uF4A2";

        #endregion

        #region FACommentAltDollar - Js

        public static string FACommentAltDollar => "\uF650";

        #endregion

        #region FACommentAltDots - Js

        public static string FACommentAltDots => "\uF4A3";

        #endregion

        #region FACommentAltEdit - Js

        public static string FACommentAltEdit => "\uF4A4";

        #endregion

        #region FACommentAltExclamation - Js

        public static string FACommentAltExclamation => "\uF4A5";

        #endregion

        #region FACommentAltLines - Js

        public static string FACommentAltLines => "\uF4A6";

        #endregion

        #region FACommentAltMedical - Js

        public static string FACommentAltMedical => "\uF7F4";

        #endregion

        #region FACommentAltMinus - Js

        public static string FACommentAltMinus => "\uF4A7";

        #endregion

        #region FACommentAltMusic - Js

        public static string FACommentAltMusic => "\uF8AF";

        #endregion

        #region FACommentAltPlus - Js

        public static string FACommentAltPlus => "\uF4A8";

        #endregion

        #region FACommentAltSlash - Js

        public static string FACommentAltSlash => "\uF4A9";

        #endregion

        #region FACommentAltSmile - Js

        public static string FACommentAltSmile => "\uF4AA";

        #endregion

        #region FACommentAltTimes - Js

        public static string FACommentAltTimes => "\uF4AB";

        #endregion

        #region FACommentCheck - Js

        /// <summary>
        /// The same ten modifiers for the plain comment take F4AC to F4B5 in the same order,
        /// directly after the Alt set. FACommentsAlt continues at F4B6. So a modifier's plain code
        /// is its Alt code plus 0x0A; for example Check is F4A2 + 0x0A = F4AC.
        /// </summary>
        public static string FACommentCheck => "\uF4AC";

        #endregion

        #region FACommentDollar - Js

        public static string FACommentDollar => "\uF651";

        #endregion

        #region FACommentDots - Js

        public static string FACommentDots => "\uF4AD";

        #endregion

        #region FACommentEdit - Js

        public static string FACommentEdit => "\uF4AE";

        #endregion

        #region FACommentExclamation - Js

        public static string FACommentExclamation => "\uF4AF";

        #endregion

        #region FACommentLines - Js

        public static string FACommentLines => "\uF4B0";

        #endregion

        #region FACommentMedical - Js

        public static string FACommentMedical => "\uF7F5";

        #endregion

        #region FACommentMinus - Js

        public static string FACommentMinus => "\uF4B1";

        #endregion

        #region FACommentMusic - Js

        public static string FACommentMusic => "\uF8B0";

        #endregion

        #region FACommentPlus - Js

        public static string FACommentPlus => "\uF4B2";

        #endregion

        #region FACommentSlash - Js

        public static string FACommentSlash => "\uF4B3";

        #endregion

        #region FACommentSmile - Js

        public static string FACommentSmile => "\uF4B4";

        #endregion

        #region FACommentTimes - Js

        public static string FACommentTimes => "\uF4B5";

        #endregion

        #region FAComments - Js

        public static string FAComments => "\uF086";

        #endregion

        #region FACommentsAlt - Js

        public static string FACommentsAlt => "\uF4B6";

        #endregion

        #region FACommentsAltDollar - Js

        public static string FACommentsAltDollar => "\uF652";

        #endregion

        #region FACommentsDollar - Js

        public static string FACommentsDollar => "\uF653";

        #endregion

        #region FACompactDisc - Js

        public static string FACompactDisc => "\uF51F";

        #endregion

        #region FACompass - Js

        public static string FACompass => "\uF14E";

        #endregion

        #region FACompassSlash - Js

        public static string FACompassSlash => "\uF5E9";

        #endregion

        #region FACompress - Js

        /// <summary>
        /// Compress and Expand form pairs one apart: FAExpand F065 and FACompress F066, and
        /// FAExpandAlt F424 and FACompressAlt F422 (two apart). The Wide forms sit at F320 and
        /// F326.
        /// </summary>
        public static string FACompress => "\uF066";

        #endregion

        #region FACompressAlt - Js

        public static string FACompressAlt => "\uF422";

        #endregion

        #region FACompressArrowsAlt - Js

        public static string FACompressArrowsAlt => "\uF78C";

        #endregion

        #region FACompressWide - Js

        public static string FACompressWide => "\uF326";

        #endregion

        #region FAComputerClassic - Js

        public static string FAComputerClassic => "\uF8B1";

        #endregion

        #region FAComputerSpeaker - Js

        public static string FAComputerSpeaker => "\uF8B2";

        #endregion

        #region FAConciergeBell - Js

        public static string FAConciergeBell => "\uF562";

        #endregion

        #region FAConstruction - Js

        public static string FAConstruction => "\uF85D";

        #endregion

        #region FAContainerStorage - Js

        public static string FAContainerStorage => "\uF4B7";

        #endregion

        #region FAConveyorBelt - Js

        public static string FAConveyorBelt => "\uF46E";

        #endregion

        #region FAConveyorBeltAlt - Js

        public static string FAConveyorBeltAlt => "\uF46F";

        #endregion

        #region FACookie - Js

        public static string FACookie => "\uF563";

        #endregion

        #region FACookieBite - Js

        public static string FACookieBite => "\uF564";

        #endregion

        #region FACopy - Js

        public static string FACopy => "\uF0C5";

        #endregion

        #region FACopyright - Js

        public static string FACopyright => "\uF1F9";

        #endregion

        #region FACorn - Js

        public static string FACorn => "\uF6C7";

        #endregion

        #region FACouch - Js

        public static string FACouch => "\uF4B8";

        #endregion

        #region FACow - Js

        public static string FACow => "\uF6C8";

        #endregion

        #region FACowbell - Js

        public static string FACowbell => "\uF8B3";

        #endregion

        #region FACowbellMore - Js

        public static string FACowbellMore => "\uF8B4";

        #endregion

        #region FACreditCard - Js

        /// <summary>
        /// FACreditCard is F09D. Blank and Front are adjacent at F389 and F38A.
        /// </summary>
        public static string FACreditCard => "\uF09D";

        #endregion

        #region FACreditCardBlank - Js

        public static string FACreditCardBlank => "\uF389";

        #endregion

        #region FACreditCardFront - Js

        public static string FACreditCardFront => "\uF38A";

        #endregion

        #region FACricket - Js

        public static string FACricket => "\uF449";

        #endregion

        #region FACroissant - Js

        public static string FACroissant => "\uF7F6";

        #endregion

        #region FACrop - Js

        public static string FACrop => "\uF125";

        #endregion

        #region FACropAlt - Js

        public static string FACropAlt => "\uF565";

        #endregion

        #region FACross - Js

        public static string FACross => "\uF654";

        #endregion

        #region FACrosshairs - Js

        public static string FACrosshairs => "\uF05B";

        #endregion

        #region FACrow - Js

        public static string FACrow => "\uF520";

        #endregion

        #region FACrown - Js

        public static string FACrown => "\uF521";

        #endregion

        #region FACrutch - Js

        public static string FACrutch => "\uF7F7";

        #endregion

        #region FACrutches - Js

        public static string FACrutches => "\uF7F8";

        #endregion

        #region FACube - Js

        public static string FACube => "\uF1B2";

        #endregion

        #region FACubes - Js

        public static string FACubes => "\uF1B3";

        #endregion

        #region FACurling - Js

        public static string FACurling => "\uF44A";

        #endregion

        #region FACut - Js

        public static string FACut => "\uF0C4";

        #endregion

        #region FADagger - Js

        public static string FADagger => "\uF6CB";

        #endregion

        #region FADatabase - Js

        public static string FADatabase => "\uF1C0";

        #endregion

        #region FADeaf - Js

        public static string FADeaf => "\uF2A4";

        #endregion

        #region FADebug - Js

        public static string FADebug => "\uF7F9";

        #endregion

        #region FADeer - Js

        public static string FADeer => "\uF78E";

        #endregion

        #region FADeerRudolph - Js

        public static string FADeerRudolph => "\uF78F";

        #endregion

        #region FADemocrat - Js

        public static string FADemocrat => "\uF747";

        #endregion

        #region FADesktop - Js

        public static string FADesktop => "\uF108";

        #endregion

        #region FADesktopAlt - Js

        public static string FADesktopAlt => "\uF390";

        #endregion

        #region FADewpoint - Js

        public static string FADewpoint => "\uF748";

        #endregion
        
        #region FADharmachakra - Js

        public static string FADharmachakra => "\uF655";

        #endregion

        #region FADiagnoses - Js

        public static string FADiagnoses => "\uF470";

        #endregion

        #region FADiamond - Js

        public static string FADiamond => "\uF219";

        #endregion

        #region FADice - Js

        /// <summary>
        /// The polyhedral dice D10, D12, D20, D4, D6 and D8 take F6CD to F6D2. They are ordered as
        /// text, so D10 and D12 come before D4; D4 is F6D0, not the lowest code.
        /// </summary>
        public static string FADice => "\uF522";

        #endregion

        #region FADiceD10 - Js

        public static string FADiceD10 => "\uF6CD";

        #endregion

        #region FADiceD12 - Js

        public static string FADiceD12 => "\uF6CE";

        #endregion

        #region FADiceD20 - Js

        public static string FADiceD20 => "\uF6CF";

        #endregion

        #region FADiceD4 - Js

        public static string FADiceD4 => "\uF6D0";

        #endregion

        #region FADiceD6 - Js

        public static string FADiceD6 => "\uF6D1";

        #endregion

        #region FADiceD8 - Js

        public static string FADiceD8 => "\uF6D2";

        #endregion

        #region FADiceFive - Js

        /// <summary>
        /// The six pip dice take F523 to F528 in the alphabetical order of their number words. Five
        /// is F523, Four F524, One F525, Six F526, Three F527 and Two F528, so code order does not
        /// match pip count. FADice itself is F522, just before them.
        /// </summary>
        public static string FADiceFive => "\uF523";

        #endregion

        #region FADiceFour - Js

        public static string FADiceFour => "\uF524";

        #endregion

        #region FADiceOne - Js

        public static string FADiceOne => "\uF525";

        #endregion

        #region FADiceSix - Js

        public static string FADiceSix => "\uF526";

        #endregion

        #region FADiceThree - Js

        public static string FADiceThree => "\uF527";

        #endregion

        #region FADiceTwo - Js

        public static string FADiceTwo => "\uF528";

        #endregion

        #region FADigging - Js

        public static string FADigging => "\uF85E";

        #endregion

        #region FADigitalTachograph - Js

        public static string FADigitalTachograph => "\uF566";

        #endregion

        #region FADiploma - Js

        public static string FADiploma => "\uF5EA";

        #endregion

        #region FADirections - Js

        public static string FADirections => "\uF5EB";

        #endregion

        #region FADiscDrive - Js

        public static string FADiscDrive => "\uF8B5";

        #endregion

        #region FADisease - Js

        public static string FADisease => "\uF7FA";

        #endregion

        #region FADivide - Js

        public static string FADivide => "\uF529";

        #endregion

        #region FADizzy - Js

        public static string FADizzy => "\uF567";

        #endregion

        #region FADna - Js

        public static string FADna => "\uF471";

        #endregion

        #region FADoNotEnter - Js

        public static string FADoNotEnter => "\uF5EC";

        #endregion

        #region FADog - Js

        public static string FADog => "\uF6D3";

        #endregion

        #region FADogLeashed - Js

        public static string FADogLeashed => "\uF6D4";

        #endregion
        
        #region FADollarSign - Js

        public static string FADollarSign => "\uF155";

        #endregion

        #region FADolly - Js

        /// <summary>
        /// The five dolly entries take F472 to F476 in name order: Dolly, Empty, Flatbed,
        /// FlatbedAlt, FlatbedEmpty.
        /// </summary>
        public static string FADolly => "\uF472";

        #endregion

        #region FADollyEmpty - Js

        public static string FADollyEmpty => "\uF473";

        #endregion

        #region FADollyFlatbed - Js

        public static string FADollyFlatbed => "\uF474";

        #endregion

        #region FADollyFlatbedAlt - Js

        public static string FADollyFlatbedAlt => "\uF475";

        #endregion

        #region FADollyFlatbedEmpty - Js

        public static string FADollyFlatbedEmpty => "\uF476";

        #endregion

        #region FADonate - Js

        public static string FADonate => "\uF4B9";

        #endregion

        #region FADoorClosed - Js

        public static string FADoorClosed => "\uF52A";

        #endregion

        #region FADoorOpen - Js

        public static string FADoorOpen => "\uF52B";

        #endregion

        #region FADotCircle - Js

        public static string FADotCircle => "\uF192";

        #endregion

        #region FADove - Js

        public static string FADove => "\uF4BA";

        #endregion

        #region FADownload - Js

        public static string FADownload => "\uF019";

        #endregion

        #region FADraftingCompass - Js

        public static string FADraftingCompass => "\uF568";

        #endregion

        #region FADragon - Js

        public static string FADragon => "\uF6D5";

        #endregion

        #region FADrawCircle - Js

        public static string FADrawCircle => "\uF5ED";

        #endregion

        #region FADrawPolygon - Js

        public static string FADrawPolygon => "\uF5EE";

        #endregion

        #region FADrawSquare - Js

        public static string FADrawSquare => "\uF5EF";

        #endregion

        #region FADreidel - Js

        public static string FADreidel => "\uF792";

        #endregion

        #region FADrone - Js

        public static string FADrone => "\uF85F";

        #endregion

        #region FADroneAlt - Js

        public static string FADroneAlt => "\uF860";

        #endregion

        #region FADrum - Js

        public static string FADrum => "\uF569";

        #endregion

        #region FADrumSteelpan - Js

        public static string FADrumSteelpan => "\uF56A";

        #endregion

        #region FADrumstick - Js

        public static string FADrumstick => "\uF6D6";

        #endregion

        #region FADrumstickBite - Js

        public static string FADrumstickBite => "\uF6D7";

        #endregion

        #region FADryer - Js

        public static string FADryer => "\uF861";

        #endregion

        #region FADryerAlt - Js

        public static string FADryerAlt => "\uF862";

        #endregion

        #region FADuck - Js

        public static string FADuck => "\uF6D8";

        #endregion

        #region FADumbbell - Js

        public static string FADumbbell => "\uF44B";

        #endregion

        #region FADumpster - Js

        public static string FADumpster => "\uF793";

        #endregion

        #region FADumpsterFire - Js

        public static string FADumpsterFire => "\uF794";

        #endregion

        #region FADungeon - Js

        public static string FADungeon => "\uF6D9";

        #endregion

        #region FAEar - Js

        public static string FAEar => "\uF5F0";

        #endregion

        #region FAEarMuffs - Js

        public static string FAEarMuffs => "\uF795";

        #endregion

        #region FAEclipse - Js

        public static string FAEclipse => "\uF749";

        #endregion

        #region FAEclipseAlt - Js

        public static string FAEclipseAlt => "\uF74A";

        #endregion

        #region FAEdit - Js

        public static string FAEdit => "\uF044";

        #endregion

        #region FAEgg - Js

        public static string FAEgg => "\uF7FB";

        #endregion

        #region FAEggFried - Js

        public static string FAEggFried => "\uF7FC";

        #endregion

        #region FAEject - Js

        public static string FAEject => "\uF052";

        #endregion

        #region FAElephant - Js

        public static string FAElephant => "\uF6DA";

        #endregion
        
        #region FAEllipsisH - Js

        /// <summary>
        /// Horizontal and vertical ellipsis are adjacent at F141 and F142, and their Alt forms at
        /// F39B and F39C.
        /// </summary>
        public static string FAEllipsisH => "\uF141";

        #endregion

        #region FAEllipsisHAlt - Js

        public static string FAEllipsisHAlt => "\uF39B";

        #endregion

        #region FAEllipsisV - Js

        public static string FAEllipsisV => "\uF142";

        #endregion

        #region FAEllipsisVAlt - Js

        public static string FAEllipsisVAlt => "\uF39C";

        #endregion

        #region FAEmptySet - Js

        public static string FAEmptySet => "\uF656";

        #endregion

        #region FAEngineWarning - Js

        public static string FAEngineWarning => "\uF5F2";

        #endregion

        #region FAEnvelope - Js

        /// <summary>
        /// Envelope values are spread out: plain F0E0, Square F199, Open F2B6. OpenDollar (F657)
        /// and OpenText (F658) are adjacent.
        /// </summary>
        public static string FAEnvelope => "\uF0E0";

        #endregion

        #region FAEnvelopeOpen - Js

        public static string FAEnvelopeOpen => "\uF2B6";

        #endregion

        #region FAEnvelopeOpenDollar - Js

        public static string FAEnvelopeOpenDollar => "\uF657";

        #endregion

        #region FAEnvelopeOpenText - Js

        public static string FAEnvelopeOpenText => "\uF658";

        #endregion

        #region FAEnvelopeSquare - Js

        public static string FAEnvelopeSquare => "\uF199";

        #endregion

        #region FAEquals - Js

        public static string FAEquals => "\uF52C";

        #endregion

        #region FAEraser - Js

        public static string FAEraser => "\uF12D";

        #endregion

        #region FAEthernet - Js

        public static string FAEthernet => "\uF796";

        #endregion

        #region FAEuroSign - Js

        public static string FAEuroSign => "\uF153";

        #endregion

        #region FAExchange - Js

        public static string FAExchange => "\uF0EC";

        #endregion

        #region FAExchangeAlt - Js

        public static string FAExchangeAlt => "\uF362";

        #endregion

        #region FAExclamation - Js

        public static string FAExclamation => "\uF12A";

        #endregion

        #region FAExclamationCircle - Js

        /// <summary>
        /// Exclamation entries have no common run: Circle F06A, Triangle F071, plain F12A, Square
        /// F321.
        /// </summary>
        public static string FAExclamationCircle => "\uF06A";

        #endregion

        #region FAExclamationSquare - Js

        public static string FAExclamationSquare => "\uF321";

        #endregion

        #region FAExclamationTriangle - Js

        public static string FAExclamationTriangle => "\uF071";

        #endregion

        #region FAExpand - Js

        /// <summary>
        /// Arrows (F31D), ArrowsAlt (F31E) and Wide (F320) are near each other, while FAExpand and
        /// FAExpandAlt sit elsewhere.
        /// </summary>
        public static string FAExpand => "\uF065";

        #endregion

        #region FAExpandAlt - Js

        public static string FAExpandAlt => "\uF424";

        #endregion

        #region FAExpandArrows - Js

        public static string FAExpandArrows => "\uF31D";

        #endregion

        #region FAExpandArrowsAlt - Js

        public static string FAExpandArrowsAlt => "\uF31E";

        #endregion

        #region FAExpandWide - Js

        public static string FAExpandWide => "\uF320";

        #endregion

        #region FAExternalLink - Js

        /// <summary>
        /// The external-link entries pair up: plain F08E with Square F14C, and Alt F35D with
        /// SquareAlt F360.
        /// </summary>
        public static string FAExternalLink => "\uF08E";

        #endregion

        #region FAExternalLinkAlt - Js

        public static string FAExternalLinkAlt => "\uF35D";

        #endregion

        #region FAExternalLinkSquare - Js

        public static string FAExternalLinkSquare => "\uF14C";

        #endregion

        #region FAExternalLinkSquareAlt - Js

        public static string FAExternalLinkSquareAlt => "\uF360";

        #endregion

        #region FAEye - Js

        public static string FAEye => "\uF06E";

        #endregion

        #region FAEyeDropper - Js

        public static string FAEyeDropper => "\uF1FB";

        #endregion

        #region FAEyeEvil - Js

        public static string FAEyeEvil => "\uF6DB";

        #endregion

        #region FAEyeSlash - Js

        public static string FAEyeSlash => "\uF070";

        #endregion

        #region FAFan - Js

        public static string FAFan => "\uF863";

        #endregion

        #region FAFanTable - Js

        public static string FAFanTable => "\uF904";

        #endregion

        #region FAFarm - Js

        public static string FAFarm => "\uF864";

        #endregion

        #region FAFastBackward - Js

        public static string FAFastBackward => "\uF049";

        #endregion

        #region FAFastForward - Js

        public static string FAFastForward => "\uF050";

        #endregion

        #region FAFaucet - Js

        public static string FAFaucet => "\uF905";

        #endregion

        #region FAFaucetDrip - Js

        public static string FAFaucetDrip => "\uF906";

        #endregion

        #region FAFax - Js

        public static string FAFax => "\uF1AC";

        #endregion

        #region FAFeather - Js

        public static string FAFeather => "\uF52D";

        #endregion

        #region FAFeatherAlt - Js

        public static string FAFeatherAlt => "\uF56B";

        #endregion

        #region FAFemale - Js

        public static string FAFemale => "\uF182";

        #endregion

        #region FAFieldHockey - Js

        public static string FAFieldHockey => "\uF44C";

        #endregion

        #region FAFighterJet - Js

        public static string FAFighterJet => "\uF0FB";

        #endregion

        #region FAFile - Js

        /// <summary>
        /// FAFile is F15B and FAFileAlt F15C. The type-specific files further down fill a separate
        /// run.
        /// </summary>
        public static string FAFile => "\uF15B";

        #endregion

        #region FAFileAlt - Js

        public static string FAFileAlt => "\uF15C";

        #endregion

        #region FAFileArchive - Js

        /// <summary>
        /// The document-type files fill F1C1 to F1C9 in code order Pdf, Word, Excel, Powerpoint,
        /// Image, Archive, Audio, Video, Code. They are listed here by name, so the entries are out
        /// of code order.
        /// </summary>
        public static string FAFileArchive => "\uF1C6";

        #endregion

        #region FAFileAudio - Js

        public static string FAFileAudio => "\uF1C7";

        #endregion

        #region FAFileCertificate - Js

        public static string FAFileCertificate => "\uF5F3";

        #endregion

        #region FAFileChartLine - Js

        public static string FAFileChartLine => "\uF659";

        #endregion

        #region FAFileChartPie - Js

        public static string FAFileChartPie => "\uF65A";

        #endregion

        #region FAFileCheck - Js

        /// <summary>
        /// The file modifiers are adjacent but not in name order: Check F316, Times F317, Minus
        /// F318, Plus F319, Exclamation F31A, Edit F31C.
        /// </summary>
        public static string FAFileCheck => "\uF316";

        #endregion

        #region FAFileCode - Js

        public static string FAFileCode => "\uF1C9";

        #endregion

        #region FAFileContract - Js

        /// <summary>
        /// Contract, Download, Export, Import, Invoice, InvoiceDollar, Prescription, Signature and
        /// Upload take F56C to F574 in name order, interleaved in this listing with entries from
        /// other runs.
        /// </summary>
        public static string FAFileContract => "\uF56C";

        #endregion

        #region FAFileCsv - Js

        public static string FAFileCsv => "\uF6DD";

        #endregion

        #region FAFileDownload - Js

        public static string FAFileDownload => "\uF56D";

        #endregion

        #region FAFileEdit - Js

        public static string FAFileEdit => "\uF31C";

        #endregion

        #region FAFileExcel - Js

        public static string FAFileExcel => "\uF1C3";

        #endregion

        #region FAFileExclamation - Js

        public static string FAFileExclamation => "\uF31A";

        #endregion

        #region FAFileExport - Js

        public static string FAFileExport => "\uF56E";

        #endregion

        #region FAFileImage - Js

        public static string FAFileImage => "\uF1C5";

        #endregion

        #region FAFileImport - Js

        public static string FAFileImport => "\uF56F";

        #endregion

        #region FAFileInvoice - Js

        public static string FAFileInvoice => "\uF570";

        #endregion

        #region FAFileInvoiceDollar - Js

        public static string FAFileInvoiceDollar => "\uF571";

        #endregion

        #region FAFileMedical - Js

        public static string FAFileMedical => "\uF477";

        #endregion

        #region FAFileMedicalAlt - Js

        public static string FAFileMedicalAlt => "\uF478";

        #endregion

        #region FAFileMinus - Js

        public static string FAFileMinus => "\uF318";

        #endregion

        #region FAFileMusic - Js

        public static string FAFileMusic => "\uF8B6";

        #endregion

        #region FAFilePdf - Js

        public static string FAFilePdf => "\uF1C1";

        #endregion

        #region FAFilePlus - Js

        public static string FAFilePlus => "\uF319";

        #endregion

        #region FAFilePowerpoint - Js

        public static string FAFilePowerpoint => "\uF1C4";

        #endregion

        #region FAFilePrescription - Js

        public static string FAFilePrescription => "\uF572";

        #endregion

        #region FAFileSearch - Js

        public static string FAFileSearch => "\uF865";

        #endregion

        #region FAFileSignature - Js

        public static string FAFileSignature => "\uF573";

        #endregion

        #region FAFileSpreadsheet - Js

        public static string FAFileSpreadsheet => "\uF65B";

        #endregion

        #region FAFileTimes - Js

        public static string FAFileTimes => "\uF317";

        #endregion

        #region FAFileUpload - Js

        public static string FAFileUpload => "\uF574";

        #endregion

        #region FAFileUser - Js

        public static string FAFileUser => "\uF65C";

        #endregion

        #region FAFileVideo - Js

        public static string FAFileVideo => "\uF1C8";

        #endregion

        #region FAFileWord - Js

        public static string FAFileWord => "\uF1C2";

        #endregion

        #region FAFilesMedical - Js

        public static string FAFilesMedical => "\uF7FD";

        #endregion

        #region FAFill - Js

        public static string FAFill => "\uF575";

        #endregion

        #region FAFillDrip - Js

        public static string FAFillDrip => "\uF576";

        #endregion

        #region FAFilm - Js

        public static string FAFilm => "\uF008";

        #endregion

        #region FAFilmAlt - Js

        public static string FAFilmAlt => "\uF3A0";

        #endregion

        #region FAFilmCanister - Js

        public static string FAFilmCanister => "\uF8B7";

        #endregion

        #region FAFilter - Js

        public static string FAFilter => "\uF0B0";

        #endregion

        #region FAFingerprint - Js

        public static string FAFingerprint => "\uF577";

        #endregion

        #region FAFire - Js

        public static string FAFire => "\uF06D";

        #endregion

        #region FAFireAlt - Js

        public static string FAFireAlt => "\uF7E4";

        #endregion

        #region FAFireExtinguisher - Js

        public static string FAFireExtinguisher => "\uF134";

        #endregion

        #region FAFireSmoke - Js

        public static string FAFireSmoke => "\uF74B";

        #endregion

        #region FAFireplace - Js

        public static string FAFireplace => "\uF79A";

        #endregion

        #region FAFirstAid - Js

        public static string FAFirstAid => "\uF479";

        #endregion

        #region FAFish - Js

        public static string FAFish => "\uF578";

        #endregion

        #region FAFishCooked - Js

        public static string FAFishCooked => "\uF7FE";

        #endregion

        #region FAFistRaised - Js

        public static string FAFistRaised => "\uF6DE";

        #endregion

        #region FAFlag - Js

        public static string FAFlag => "\uF024";

        #endregion

        #region FAFlagAlt - Js

        public static string FAFlagAlt => "\uF74C";

        #endregion

        #region FAFlagCheckered - Js

        public static string FAFlagCheckered => "\uF11E";

        #endregion

        #region FAFlagUsa - Js

        public static string FAFlagUsa => "\uF74D";

        #endregion

        #region FAFlame - Js

        public static string FAFlame => "\uF6DF";

        #endregion

        #region FAFlashlight - Js

        public static string FAFlashlight => "\uF8B8";

        #endregion

        #region FAFlask - Js

        public static string FAFlask => "\uF0C3";

        #endregion

        #region FAFlaskPoison - Js

        public static string FAFlaskPoison => "\uF6E0";

        #endregion

        #region FAFlaskPotion - Js

        public static string FAFlaskPotion => "\uF6E1";

        #endregion

        #region FAFlower - Js

        public static string FAFlower => "\uF7FF";

        #endregion

        #region FAFlowerDaffodil - Js

        public static string FAFlowerDaffodil => "\uF800";

        #endregion

        #region FAFlowerTulip - Js

        public static string FAFlowerTulip => "\uF801";

        #endregion

        #region FAFlushed - Js

        public static string FAFlushed => "\uF579";

        #endregion

        #region FAFlute - Js

        public static string FAFlute => "\uF8B9";

        #endregion

        #region FAFluxCapacitor - Js

        public static string FAFluxCapacitor => "\uF8BA";

        #endregion

        #region FAFog - Js

        public static string FAFog => "\uF74E";

        #endregion

        #region FAFolder - Js

        /// <summary>
        /// Folder values are in small runs: plain F07B and Open F07C; Minus F65D, Plus F65E, Times
        /// F65F and FAFolders F660; Download F953 and Upload F954.
        /// </summary>
        public static string FAFolder => "\uF07B";

        #endregion

        #region FAFolderDownload - Js

        public static string FAFolderDownload => "\uF953";

        #endregion

        #region FAFolderMinus - Js

        public static string FAFolderMinus => "\uF65D";

        #endregion

        #region FAFolderOpen - Js

        public static string FAFolderOpen => "\uF07C";

        #endregion

        #region FAFolderPlus - Js

        public static string FAFolderPlus => "\uF65E";

        #endregion

        #region FAFolderTimes - Js

        public static string FAFolderTimes => "\uF65F";

        #endregion

        #region FAFolderTree - Js

        public static string FAFolderTree => "\uF802";

        #endregion

        #region FAFolderUpload - Js

        public static string FAFolderUpload => "\uF954";

        #endregion

        #region FAFolders - Js

        public static string FAFolders => "\uF660";

        #endregion

        #region FAFont - Js

        public static string FAFont => "\uF031";

        #endregion

        #region FAFontCase - Js

        public static string FAFontCase => "\uF866";

        #endregion

        #region FAFootballBall - Js

        public static string FAFootballBall => "\uF44E";

        #endregion

        #region FAFootballHelmet - Js

        public static string FAFootballHelmet => "\uF44F";

        #endregion

        #region FAForklift - Js

        public static string FAForklift => "\uF47A";

        #endregion

        #region FAForward - Js

        public static string FAForward => "\uF04E";

        #endregion

        #region FAFragile - Js

        public static string FAFragile => "\uF4BB";

        #endregion

        #region FAFrenchFries - Js

        public static string FAFrenchFries => "\uF803";

        #endregion

        #region FAFrog - Js

        public static string FAFrog => "\uF52E";

        #endregion

        #region FAFrostyHead - Js

        public static string FAFrostyHead => "\uF79B";

        #endregion

        #region FAFrown - Js

        /// <summary>
        /// FAFrown (F119) sits beside FASmile (F118) and FAMeh (F11A), while FAFrownOpen is at
        /// F57A.
        /// </summary>
        public static string FAFrown => "\uF119";

        #endregion

        #region FAFrownOpen - Js

        public static string FAFrownOpen => "\uF57A";

        #endregion

        #region FAFunction - Js

        public static string FAFunction => "\uF661";

        #endregion

        #region FAFunnelDollar - Js

        public static string FAFunnelDollar => "\uF662";

        #endregion

        #region FAFutbol - Js

        public static string FAFutbol => "\uF1E3";

        #endregion

        #region FAGalaxy - Js

        public static string FAGalaxy => "\uF908";

        #endregion

        #region FAGameBoard - Js

        public static string FAGameBoard => "\uF867";

        #endregion

        #region FAGameBoardAlt - Js

        public static string FAGameBoardAlt => "\uF868";

        #endregion

        #region FAGameConsoleHandheld - Js

        public static string FAGameConsoleHandheld => "\uF8BB";

        #endregion

        #region FAGamepad - Js

        public static string FAGamepad => "\uF11B";

        #endregion

        #region FAGamepadAlt - Js

        public static string FAGamepadAlt => "\uF8BC";

        #endregion

        #region FAGarage - Js

        public static string FAGarage => "\uF909";

        #endregion

        #region FAGarageCar - Js

        public static string FAGarageCar => "\uF90A";

        #endregion

        #region FAGarageOpen - Js

        public static string FAGarageOpen => "\uF90B";

        #endregion

        #region FAGasPump - Js

        public static string FAGasPump => "\uF52F";

        #endregion

        #region FAGasPumpSlash - Js

        public static string FAGasPumpSlash => "\uF5F4";

        #endregion

        #region FAGavel - Js

        public static string FAGavel => "\uF0E3";

        #endregion

        #region FAGem - Js

        public static string FAGem => "\uF3A5";

        #endregion

        #region FAGenderless - Js

        public static string FAGenderless => "\uF22D";

        #endregion

        #region FAGhost - Js

        public static string FAGhost => "\uF6E2";

        #endregion

        #region FAGift - Js

        public static string FAGift => "\uF06B";

        #endregion

        #region FAGiftCard - Js

        public static string FAGiftCard => "\uF663";

        #endregion

        #region FAGifts - Js

        public static string FAGifts => "\uF79C";

        #endregion

        #region FAGingerbreadMan - Js

        public static string FAGingerbreadMan => "\uF79D";

        #endregion

        #region FAGlass - Js

        /// <summary>
        /// FAGlassMartini is F000, the lowest code in this class. Champagne, Cheers, Whiskey and
        /// WhiskeyRocks take F79E to F7A1.
        /// </summary>
        public static string FAGlass => "\uF804";

        #endregion

        #region FAGlassChampagne - Js

        public static string FAGlassChampagne => "\uF79E";

        #endregion

        #region FAGlassCheers - Js

        public static string FAGlassCheers => "\uF79F";

        #endregion

        #region FAGlassCitrus - Js

        public static string FAGlassCitrus => "\uF869";

        #endregion

        #region FAGlassMartini - Js

        public static string FAGlassMartini => "\uF000";

        #endregion

        #region FAGlassMartiniAlt - Js

        public static string FAGlassMartiniAlt => "\uF57B";

        #endregion

        #region FAGlassWhiskey - Js

        public static string FAGlassWhiskey => "\uF7A0";

        #endregion

        #region FAGlassWhiskeyRocks - Js

        public static string FAGlassWhiskeyRocks => "\uF7A1";

        #endregion

        #region FAGlasses - Js

        public static string FAGlasses => "\uF530";

        #endregion

        #region FAGlassesAlt - Js

        public static string FAGlassesAlt => "\uF5F5";

        #endregion

        #region FAGlobe - Js

        public static string FAGlobe => "\uF0AC";

        #endregion

        #region FAAfrika - Js

        /// <summary>
        /// FAAfrika's value F57C is directly followed by FAGlobeAmericas (F57D) and FAGlobeAsia
        /// (F57E), so the three form one run F57C to F57E. FAGlobeEurope is at F7A2.
        /// </summary>
        public static string FAAfrika => "\uF57C";

        #endregion

        #region FAGlobeAmericas - Js

        public static string FAGlobeAmericas => "\uF57D";

        #endregion

        #region FAGlobeAsia - Js

        public static string FAGlobeAsia => "\uF57E";

        #endregion

        #region FAGlobeEurope - Js

        public static string FAGlobeEurope => "\uF7A2";

        #endregion

        #region FAGlobeSnow - Js

        public static string FAGlobeSnow => "\uF7A3";

        #endregion

        #region FAGlobeStand - Js

        public static string FAGlobeStand => "\uF5F6";

        #endregion

        #region FAGolfBall - Js

        public static string FAGolfBall => "\uF450";

        #endregion

        #region FAGolfClub - Js

        public static string FAGolfClub => "\uF451";

        #endregion

        #region FAGopuram - Js

        public static string FAGopuram => "\uF664";

        #endregion

        #region FAGraduationCap - Js

        public static string FAGraduationCap => "\uF19D";

        #endregion

        #region FAGramophone - Js

        public static string FAGramophone => "\uF8BD";

        #endregion

        #region FAGreaterThan - Js

        public static string FAGreaterThan => "\uF531";

        #endregion

        #region FAGreaterThanEqual - Js

        public static string FAGreaterThanEqual => "\uF532";

        #endregion

        #region FAGrimace - Js

        /// <summary>
        /// FAGrimace at F57F is directly followed by the thirteen grin entries at F580 to F58C,
        /// which are in name order from Grin to GrinWink.
        /// </summary>
        public static string FAGrimace => "\uF57F";

        #endregion

        #region FAGrin - Js

        public static string FAGrin => "\uF580";

        #endregion

        #region FAGrinAlt - Js

        public static string FAGrinAlt => "\uF581";

        #endregion

        #region FAGrinBeam - Js

        public static string FAGrinBeam => "\uF582";

        #endregion

        #region FAGrinBeamSweat - Js

        public static string FAGrinBeamSweat => "\uF583";

        #endregion

        #region FAGrinHearts - Js

        public static string FAGrinHearts => "\uF584";

        #endregion

        #region FAGrinSquint - Js

        public static string FAGrinSquint => "\uF585";

        #endregion

        #region FAGrinSquintTears - Js

        public static string FAGrinSquintTears => "\uF586";

        #endregion

        #region FAGrinStars - Js

        public static string FAGrinStars => "\uF587";

        #endregion

        #region FAGrinTears - Js

        public static string FAGrinTears => "\uF588";

        #endregion

        #region FAGrinTongue - Js

        public static string FAGrinTongue => "\uF589";

        #endregion

        #region FAGrinTongueSquint - Js

        public static string FAGrinTongueSquint => "\uF58A";

        #endregion

        #region FAGrinTongueWink - Js

        public static string FAGrinTongueWink => "\uF58B";

        #endregion

        #region FAGrinWink - Js

        public static string FAGrinWink => "\uF58C";

        #endregion

        #region FAGripHorizontal - Js

        /// <summary>
        /// Horizontal and vertical grip are F58D and F58E, right after the grin run. GripLines and
        /// GripLinesVertical are adjacent at F7A4 and F7A5.
        /// </summary>
        public static string FAGripHorizontal => "\uF58D";

        #endregion

        #region FAGripLines - Js

        public static string FAGripLines => "\uF7A4";

        #endregion

        #region FAGripLinesVertical - Js

        public static string FAGripLinesVertical => "\uF7A5";

        #endregion

        #region FAGripVertical - Js

        public static string FAGripVertical => "\uF58E";

        #endregion

        #region FAGuitar - Js

        public static string FAGuitar => "\uF7A6";

        #endregion

        #region FAGuitarElectric - Js

        public static string FAGuitarElectric => "\uF8BE";

        #endregion

        #region FAGuitars - Js

        public static string FAGuitars => "\uF8BF";

        #endregion
        
        #region FAHSquare - Js

        public static string FAHSquare => "\uF0FD";

        #endregion

        #region FAH1 - Js

        /// <summary>
        /// H1 to H3 are consecutive at F313 to F315, while FAH4 is at F86A.
        /// </summary>
        public static string FAH1 => "\uF313";

        #endregion

        #region FAH2 - Js

        public static string FAH2 => "\uF314";

        #endregion

        #region FAH3 - Js

        public static string FAH3 => "\uF315";

        #endregion

        #region FAH4 - Js

        public static string FAH4 => "\uF86A";

        #endregion

        #region FAHamburger - Js

        public static string FAHamburger => "\uF805";

        #endregion

        #region FAHammer - Js

        public static string FAHammer => "\uF6E3";

        #endregion

        #region FAHammerWar - Js

        public static string FAHammerWar => "\uF6E4";

        #endregion

        #region FAHamsa - Js

        public static string FAHamsa => "\uF665";

        #endregion

        #region FAHandHeart - Js

        /// <summary>
        /// HandHeart through HandshakeAlt take F4BC to F4C6, except HandHoldingBox (F47B) and
        /// HandHoldingMagic (F6E5). The remaining eleven follow their listing order here.
        /// </summary>
        public static string FAHandHeart => "\uF4BC";

        #endregion

        #region FAHandHolding - Js

        public static string FAHandHolding => "\uF4BD";

        #endregion

        #region FAHandHoldingBox - Js

        public static string FAHandHoldingBox => "\uF47B";

        #endregion

        #region FAHandHoldingHeart - Js

        public static string FAHandHoldingHeart => "\uF4BE";

        #endregion

        #region FAHandHoldingMagic - Js

        public static string FAHandHoldingMagic => "\uF6E5";

        #endregion

        #region FAHandHoldingSeedling - Js

        public static string FAHandHoldingSeedling => "\uF4BF";

        #endregion

        #region FAHandHoldingUsd - Js

        public static string FAHandHoldingUsd => "\uF4C0";

        #endregion

        #region FAHandHoldingWater - Js

        public static string FAHandHoldingWater => "\uF4C1";

        #endregion

        #region FAHandLizard - Js

        public static string FAHandLizard => "\uF258";

        #endregion

        #region FAHandMiddleFinger - Js

        public static string FAHandMiddleFinger => "\uF806";

        #endregion

        #region FAHandPaper - Js

        /// <summary>
        /// The seven hand gestures take F255 to F25B in code order Rock, Paper, Scissors, Lizard,
        /// Spock, Pointer, Peace. Because the listing is by name, the entries jump around within
        /// that range.
        /// </summary>
        public static string FAHandPaper => "\uF256";

        #endregion

        #region FAHandPeace - Js

        public static string FAHandPeace => "\uF25B";

        #endregion

        #region FAHandPointDown - Js

        /// <summary>
        /// Hand-point entries run F0A4 (Right), F0A5 (Left), F0A6 (Up) and F0A7 (Down). Right comes
        /// before left here, unlike the arrow sets.
        /// </summary>
        public static string FAHandPointDown => "\uF0A7";

        #endregion

        #region FAHandPointLeft - Js

        public static string FAHandPointLeft => "\uF0A5";

        #endregion

        #region FAHandPointRight - Js

        public static string FAHandPointRight => "\uF0A4";

        #endregion

        #region FAHandPointUp - Js

        public static string FAHandPointUp => "\uF0A6";

        #endregion

        #region FAHandPointer - Js

        public static string FAHandPointer => "\uF25A";

        #endregion

        #region FAHandReceiving - Js

        public static string FAHandReceiving => "\uF47C";

        #endregion

        #region FAHandRock - Js

        public static string FAHandRock => "\uF255";

        #endregion

        #region FAHandScissors - Js

        public static string FAHandScissors => "\uF257";

        #endregion

        #region FAHandSpock - Js

        public static string FAHandSpock => "\uF259";

        #endregion

        #region FAHands - Js

        public static string FAHands => "\uF4C2";

        #endregion

        #region FAHandsHeart - Js

        public static string FAHandsHeart => "\uF4C3";

        #endregion

        #region FAHandsHelping - Js

        public static string FAHandsHelping => "\uF4C4";

        #endregion

        #region FAHandsUsd - Js

        public static string FAHandsUsd => "\uF4C5";

        #endregion

        #region FAHandshakeO - Js

        public static string FAHandshakeO => "\uF2B5";

        #endregion

        #region FAHandshakeAlt - Js

        public static string FAHandshakeAlt => "\uF4C6";

        #endregion

        #region FAHanukiah - Js

        public static string FAHanukiah => "\uF6E6";

        #endregion

        #region FAHardHat - Js

        public static string FAHardHat => "\uF807";

        #endregion

        #region FAHashtag - Js

        public static string FAHashtag => "\uF292";

        #endregion

        #region FAHatChef - Js

        public static string FAHatChef => "\uF86B";

        #endregion

        #region FAHatCowboy - Js

        public static string FAHatCowboy => "\uF8C0";

        #endregion

        #region FAHatCowboySide - Js

        public static string FAHatCowboySide => "\uF8C1";

        #endregion

        #region FAHatSanta - Js

        /// <summary>
        /// Santa and Winter are adjacent at F7A7 and F7A8, Witch and Wizard at F6E7 and F6E8, and
        /// Cowboy and CowboySide at F8C0 and F8C1.
        /// </summary>
        public static string FAHatSanta => "\uF7A7";

        #endregion

        #region FAHatWinter - Js

        public static string FAHatWinter => "\uF7A8";

        #endregion

        #region FAHatWitch - Js

        public static string FAHatWitch => "\uF6E7";

        #endregion

        #region FAHatWizard - Js

        public static string FAHatWizard => "\uF6E8";

        #endregion

        #region FAHdd - Js

        public static string FAHdd => "\uF0A0";

        #endregion

        #region FAHeadSide - Js

        public static string FAHeadSide => "\uF6E9";

        #endregion

        #region FAHeadSideBrain - Js

        public static string FAHeadSideBrain => "\uF808";

        #endregion

        #region FAHeadSideHeadphones - Js

        public static string FAHeadSideHeadphones => "\uF8C2";

        #endregion

        #region FAHeadSideMedical - Js

        public static string FAHeadSideMedical => "\uF809";

        #endregion

        #region FAHeadVr - Js

        public static string FAHeadVr => "\uF6EA";

        #endregion

        #region FAHeading - Js

        public static string FAHeading => "\uF1DC";

        #endregion

        #region FAHeadphones - Js

        public static string FAHeadphones => "\uF025";

        #endregion

        #region FAHeadphonesAlt - Js

        public static string FAHeadphonesAlt => "\uF58F";

        #endregion

        #region FAHeadset - Js

        public static string FAHeadset => "\uF590";

        #endregion

        #region FAHeart - Js

        /// <summary>
        /// FAHeart is F004, one of the lowest codes here. HeartCircle and HeartSquare are F4C7 and
        /// F4C8, and FAHeartbeat is F21E.
        /// </summary>
        public static string FAHeart => "\uF004";

        #endregion

        #region FAHeartBroken - Js

        public static string FAHeartBroken => "\uF7A9";

        #endregion

        #region FAHeartCircle - Js

        public static string FAHeartCircle => "\uF4C7";

        #endregion

        #region FAHeartRate - Js

        public static string FAHeartRate => "\uF5F8";

        #endregion

        #region FAHeartSquare - Js

        public static string FAHeartSquare => "\uF4C8";

        #endregion

        #region FAHeartbeat - Js

        public static string FAHeartbeat => "\uF21E";

        #endregion

        #region FAHeat - Js

        public static string FAHeat => "\uF90C";

        #endregion

        #region FAHelicopter - Js

        public static string FAHelicopter => "\uF533";

        #endregion

        #region FAHelmetBattle - Js

        public static string FAHelmetBattle => "\uF6EB";

        #endregion

        #region FAHexagon - Js

        public static string FAHexagon => "\uF312";

        #endregion

        #region FAHighlighter - Js

        public static string FAHighlighter => "\uF591";

        #endregion

        #region FAHiking - Js

        public static string FAHiking => "\uF6EC";

        #endregion

        #region FAHippo - Js

        public static string FAHippo => "\uF6ED";

        #endregion

        #region FAHistory - Js

        public static string FAHistory => "\uF1DA";

        #endregion

        #region FAHockeyMask - Js

        public static string FAHockeyMask => "\uF6EE";

        #endregion

        #region FAHockeyPuck - Js

        public static string FAHockeyPuck => "\uF453";

        #endregion

        #region FAHockeySticks - Js

        public static string FAHockeySticks => "\uF454";

        #endregion

        #region FAHollyBerry - Js

        public static string FAHollyBerry => "\uF7AA";

        #endregion

        #region FAHome - Js

        /// <summary>
        /// FAHome is F015. Alt, Lg and LgAlt take F80A to F80C, and HomeHeart is F4C9.
        /// </summary>
        public static string FAHome => "\uF015";

        #endregion

        #region FAHomeAlt - Js

        public static string FAHomeAlt => "\uF80A";

        #endregion

        #region FAHomeHeart - Js

        public static string FAHomeHeart => "\uF4C9";

        #endregion

        #region FAHomeLg - Js

        public static string FAHomeLg => "\uF80B";

        #endregion

        #region FAHomeLgAlt - Js

        public static string FAHomeLgAlt => "\uF80C";

        #endregion

        #region FAHoodCloak - Js

        public static string FAHoodCloak => "\uF6EF";

        #endregion

        #region FAHorizontalRule - Js

        public static string FAHorizontalRule => "\uF86C";

        #endregion

        #region FAHorse - Js

        public static string FAHorse => "\uF6F0";

        #endregion

        #region FAHorseHead - Js

        public static string FAHorseHead => "\uF7AB";

        #endregion

        #region FAHorseSaddle - Js

        public static string FAHorseSaddle => "\uF8C3";

        #endregion

        #region FAHospital - Js

        /// <summary>
        /// Plain FAHospital is F0F8, and Alt and Symbol are adjacent at F47D and F47E. HospitalUser
        /// and FAHospitals are adjacent at F80D and F80E.
        /// </summary>
        public static string FAHospital => "\uF0F8";

        #endregion

        #region FAHospitalAlt - Js

        public static string FAHospitalAlt => "\uF47D";

        #endregion

        #region FAHospitalSymbol - Js

        public static string FAHospitalSymbol => "\uF47E";

        #endregion

        #region FAHospitalUser - Js

        public static string FAHospitalUser => "\uF80D";

        #endregion

        #region FAHospitals - Js

        public static string FAHospitals => "\uF80E";

        #endregion

        #region FAHotTub - Js

        public static string FAHotTub => "\uF593";

        #endregion

        #region FAHotdog - Js

        public static string FAHotdog => "\uF80F";

        #endregion

        #region FAHotel - Js

        public static string FAHotel => "\uF594";

        #endregion

        #region FAHourglass - Js

        /// <summary>
        /// The hourglass stages run F251 (Start), F252 (Half) and F253 (End), and plain FAHourglass
        /// follows at F254. The entries are listed in the reverse of that code order.
        /// </summary>
        public static string FAHourglass => "\uF254";

        #endregion

        #region FAHourglassEnd - Js

        public static string FAHourglassEnd => "\uF253";

        #endregion

        #region FAHourglassHalf - Js

        public static string FAHourglassHalf => "\uF252";

        #endregion

        #region FAHourglassStart - Js

        public static string FAHourglassStart => "\uF251";

        #endregion

        #region FAHouse - Js
        /// <summary>
        /// FAHouse and Day, Leave, Night, Return and Signal take F90D to F912 in name order. Damage
        /// (F6F1) and Flood (F74F) sit apart.
        /// </summary>
        public static string FAHouse => "\uF90D";
        #endregion

        #region FAHouseDamage - Js

        public static string FAHouseDamage => "\uF6F1";

        #endregion

        #region FAHouseDay - Js
        public static string FAHouseDay => "\uF90E";
        #endregion

        #region FAHouseFlood - Js

        public static string FAHouseFlood => "\uF74F";

        #endregion

        #region FAHouseLeave - Js
        public static string FAHouseLeave => "\uF90F";
        #endregion

        #region FAHouseNight - Js
        public static string FAHouseNight => "\uF910";
        #endregion

        #region FAHouseReturn - Js
        public static string FAHouseReturn => "\uF911";
        #endregion
        #region FAHouseSignal - Js
        public static string FAHouseSignal => "\uF912";
        #endregion

        #region FAHryvnia - Js

        public static string FAHryvnia => "\uF6F2";

        #endregion

        #region FAHumidity - Js

        public static string FAHumidity => "\uF750";

        #endregion

        #region FAHurricane - Js

        public static string FAHurricane => "\uF751";

        #endregion

        #region FAICursor - Js

        public static string FAICursor => "\uF246";

        #endregion

        #region FAIceCream - Js

        public static string FAIceCream => "\uF810";

        #endregion

        #region FAIceSkate - Js

        public static string FAIceSkate => "\uF7AC";

        #endregion

        #region FAIcicles - Js

        public static string FAIcicles => "\uF7AD";

        #endregion

        #region FAIcons - Js

        public static string FAIcons => "\uF86D";

        #endregion

        #region FAIconsAlt - Js

        public static string FAIconsAlt => "\uF86E";

        #endregion

        #region FAIdBadge - Js

        /// <summary>
        /// IdBadge and IdCard are adjacent at F2C1 and F2C2, and IdCardAlt is at F47F.
        /// </summary>
        public static string FAIdBadge => "\uF2C1";

        #endregion

        #region FAIdCard - Js

        public static string FAIdCard => "\uF2C2";

        #endregion

        #region FAIdCardAlt - Js

        public static string FAIdCardAlt => "\uF47F";

        #endregion

        #region FAIgloo - Js

        public static string FAIgloo => "\uF7AE";

        #endregion

        #region FAImage - Js

        public static string FAImage => "\uF03E";

        #endregion

        #region FAImagePolaroid - Js

        public static string FAImagePolaroid => "\uF8C4";

        #endregion

        #region FAImages - Js

        public static string FAImages => "\uF302";

        #endregion

        #region FAInbox - Js

        /// <summary>
        /// FAInbox is F01C, while In and Out are adjacent at F310 and F311.
        /// </summary>
        public static string FAInbox => "\uF01C";

        #endregion

        #region FAInboxIn - Js

        public static string FAInboxIn => "\uF310";

        #endregion

        #region FAInboxOut - Js

        public static string FAInboxOut => "\uF311";

        #endregion

        #region FAIndent - Js

        public static string FAIndent => "\uF03C";

        #endregion

        #region FAIndustry - Js

        public static string FAIndustry => "\uF275";

        #endregion

        #region FAIndustryAlt - Js

        public static string FAIndustryAlt => "\uF3B3";

        #endregion

        #region FAInfinity - Js

        public static string FAInfinity => "\uF534";

        #endregion

        #region FAInfo - Js

        /// <summary>
        /// The info entries are scattered: plain F129, Circle F05A, Square F30F.
        /// </summary>
        public static string FAInfo => "\uF129";

        #endregion

        #region FAInfoCircle - Js

        public static string FAInfoCircle => "\uF05A";

        #endregion

        #region FAInfoSquare - Js

        public static string FAInfoSquare => "\uF30F";

        #endregion

        #region FAInhaler - Js

        public static string FAInhaler => "\uF5F9";

        #endregion

        #region FAIntegral - Js

        public static string FAIntegral => "\uF667";

        #endregion

        #region FAIntersection - Js

        public static string FAIntersection => "\uF668";

        #endregion

        #region FAInventory - Js

        public static string FAInventory => "\uF480";

        #endregion

        #region FAIslandTropical - Js

        public static string FAIslandTropical => "\uF811";

        #endregion

        #region FAItalic - Js

        public static string FAItalic => "\uF033";

        #endregion

        #region FAJackOLantern - Js

        public static string FAJackOLantern => "\uF30E";

        #endregion

        #region FAJedi - Js

        public static string FAJedi => "\uF669";

        #endregion

        #region FAJoint - Js

        public static string FAJoint => "\uF595";

        #endregion

        #region FAJournalWhills - Js

        public static string FAJournalWhills => "\uF66A";

        #endregion

        #region FAJoystick - Js

        public static string FAJoystick => "\uF8C5";

        #endregion

        #region FAJug - Js

        public static string FAJug => "\uF8C6";

        #endregion

        #region FAKaaba - Js

        public static string FAKaaba => "\uF66B";

        #endregion

        #region FAKazoo - Js

        public static string FAKazoo => "\uF8C7";

        #endregion

        #region FAKerning - Js

        public static string FAKerning => "\uF86F";

        #endregion

        #region FAKey - Js

        public static string FAKey => "\uF084";

        #endregion

        #region FAKeySkeleton - Js

        public static string FAKeySkeleton => "\uF6F3";

        #endregion

        #region FAKeyboard - Js

        public static string FAKeyboard => "\uF11C";

        #endregion

        #region FAKeynote - Js

        public static string FAKeynote => "\uF66C";

        #endregion

        #region FAKhanda - Js

        public static string FAKhanda => "\uF66D";

        #endregion

        #region FAKidneys - Js

        public static string FAKidneys => "\uF5FB";

        #endregion

        #region FAKiss - Js

        /// <summary>
        /// Kiss, KissBeam and KissWinkHeart take F596 to F598. The four laugh entries continue
        /// directly at F599 to F59C.
        /// </summary>
        public static string FAKiss => "\uF596";

        #endregion

        #region FAKissBeam - Js

        public static string FAKissBeam => "\uF597";

        #endregion

        #region FAKissWinkHeart - Js

        public static string FAKissWinkHeart => "\uF598";

        #endregion

        #region FAKite - Js

        public static string FAKite => "\uF6F4";

        #endregion

        #region FAKiwiBird - Js

        public static string FAKiwiBird => "\uF535";

        #endregion

        #region FAKnifeKitchen - Js

        public static string FAKnifeKitchen => "\uF6F5";

        #endregion

        #region FALambda - Js

        public static string FALambda => "\uF66E";

        #endregion

        #region FALamp - Js

        public static string FALamp => "\uF4CA";

        #endregion

        #region FALampDesk - Js

        public static string FALampDesk => "\uF914";

        #endregion

        #region FALampFloor - Js

        public static string FALampFloor => "\uF915";

        #endregion

        #region FALandmark - Js

        public static string FALandmark => "\uF66F";

        #endregion

        #region FALandmarkAlt - Js

        public static string FALandmarkAlt => "\uF752";

        #endregion

        #region FALanguage - Js

        public static string FALanguage => "\uF1AB";

        #endregion

        #region FALaptop - Js

        public static string FALaptop => "\uF109";

        #endregion

        #region FALaptopCode - Js

        public static string FALaptopCode => "\uF5FC";

        #endregion

        #region FALaptopMedical - Js

        public static string FALaptopMedical => "\uF812";

        #endregion

        #region FALasso - Js

        public static string FALasso => "\uF8C8";

        #endregion

        #region FALaugh - Js

        public static string FALaugh => "\uF599";

        #endregion

        #region FALaughBeam - Js

        public static string FALaughBeam => "\uF59A";

        #endregion

        #region FALaughSquint - Js

        public static string FALaughSquint => "\uF59B";

        #endregion

        #region FALaughWink - Js

        public static string FALaughWink => "\uF59C";

        #endregion

        #region FALayerGroup - Js

        /// <summary>
        /// The three layer entries take F5FD to F5FF in name order: Group, Minus, Plus.
        /// </summary>
        public static string FALayerGroup => "\uF5FD";

        #endregion

        #region FALayerMinus - Js

        public static string FALayerMinus => "\uF5FE";

        #endregion

        #region FALayerPlus - Js

        public static string FALayerPlus => "\uF5FF";

        #endregion

        #region FALeaf - Js

        public static string FALeaf => "\uF06C";

        #endregion

        #region FALeafHeart - Js

        public static string FALeafHeart => "\uF4CB";

        #endregion

        #region FALeafMaple - Js

        public static string FALeafMaple => "\uF6F6";

        #endregion

        #region FALeafOak - Js

        public static string FALeafOak => "\uF6F7";

        #endregion

        #region FALemon - Js

        public static string FALemon => "\uF094";

        #endregion

        #region FALessThan - Js

        public static string FALessThan => "\uF536";

        #endregion

        #region FALessThanEqual - Js

        public static string FALessThanEqual => "\uF537";

        #endregion

        #region FALevelDown - Js

        /// <summary>
        /// FALevelUp (F148) is one below FALevelDown (F149), and UpAlt (F3BF) is one above DownAlt
        /// (F3BE).
        /// </summary>
        public static string FALevelDown => "\uF149";

        #endregion

        #region FALevelDownAlt - Js

        public static string FALevelDownAlt => "\uF3BE";

        #endregion

        #region FALevelUp - Js

        public static string FALevelUp => "\uF148";

        #endregion

        #region FALevelUpAlt - Js

        public static string FALevelUpAlt => "\uF3BF";

        #endregion

        #region FALifeRing - Js

        public static string FALifeRing => "\uF1CD";

        #endregion

        #region FALightCeiling - Js

        /// <summary>
        /// LightCeiling is F916, and the switch entries follow directly at F917 (plain), F918 (Off)
        /// and F919 (On).
        /// </summary>
        public static string FALightCeiling => "\uF916";

        #endregion

        #region FALightSwitch - Js

        public static string FALightSwitch => "\uF917";

        #endregion

        #region FALightSwitchOff - Js

        public static string FALightSwitchOff => "\uF918";

        #endregion

        #region FALightSwitchOn - Js

        public static string FALightSwitchOn => "\uF919";

        #endregion

        #region FALightbulbO - Js

        /// <summary>
        /// FALightbulbO is F0EB. Dollar, Exclamation, On and Slash take F670 to F673 in name order.
        /// </summary>
        public static string FALightbulbO => "\uF0EB";

        #endregion

        #region FALightbulbDollar - Js

        public static string FALightbulbDollar => "\uF670";

        #endregion

        #region FALightbulbExclamation - Js

        public static string FALightbulbExclamation => "\uF671";

        #endregion

        #region FALightbulbOn - Js

        public static string FALightbulbOn => "\uF672";

        #endregion

        #region FALightbulbSlash - Js

        public static string FALightbulbSlash => "\uF673";

        #endregion

        #region FALightsHoliday - Js

        public static string FALightsHoliday => "\uF7B2";

        #endregion

        #region FALineColumns - Js

        public static string FALineColumns => "\uF870";

        #endregion

        #region FALineHeight - Js

        public static string FALineHeight => "\uF871";

        #endregion

        #region FALink - Js

        public static string FALink => "\uF0C1";

        #endregion

        #region FALips - Js

        public static string FALips => "\uF600";

        #endregion

        #region FALiraSign - Js

        public static string FALiraSign => "\uF195";

        #endregion

        #region FAList - Js

        public static string FAList => "\uF03A";

        #endregion

        #region FAListAlt - Js

        public static string FAListAlt => "\uF022";

        #endregion

        #region FAListMusic - Js

        public static string FAListMusic => "\uF8C9";

        #endregion

        #region FAListOl - Js

        public static string FAListOl => "\uF0CB";

        #endregion

        #region FAListUl - Js

        public static string FAListUl => "\uF0CA";

        #endregion

        #region FALocation - Js

        /// <summary>
        /// FALocation, Circle and Slash take F601 to F603. They sit just before the map-marker run,
        /// which starts at F605.
        /// </summary>
        public static string FALocation => "\uF601";

        #endregion

        #region FALocationArrow - Js

        public static string FALocationArrow => "\uF124";

        #endregion

        #region FALocationCircle - Js

        public static string FALocationCircle => "\uF602";

        #endregion

        #region FALocationSlash - Js

        public static string FALocationSlash => "\uF603";

        #endregion

        #region FALock - Js

        /// <summary>
        /// Plain FALock is F023 and FALockAlt F30D. LockOpen and LockOpenAlt are adjacent at F3C1
        /// and F3C2.
        /// </summary>
        public static string FALock => "\uF023";

        #endregion

        #region FALockAlt - Js

        public static string FALockAlt => "\uF30D";

        #endregion

        #region FALockOpen - Js

        public static string FALockOpen => "\uF3C1";

        #endregion

        #region FALockOpenAlt - Js

        public static string FALockOpenAlt => "\uF3C2";

        #endregion

        #region FALongArrowAltDown - Js

        /// <summary>
        /// Long Alt arrows take F309 to F30C in name order: Down, Left, Right, Up.
        /// </summary>
        public static string FALongArrowAltDown => "\uF309";

        #endregion

        #region FALongArrowAltLeft - Js

        public static string FALongArrowAltLeft => "\uF30A";

        #endregion

        #region FALongArrowAltRight - Js

        public static string FALongArrowAltRight => "\uF30B";

        #endregion

        #region FALongArrowAltUp - Js

        public static string FALongArrowAltUp => "\uF30C";

        #endregion

        #region FALongArrowDown - Js

        /// <summary>
        /// Plain long arrows use F175 (Down), F176 (Up), F177 (Left) and F178 (Right).
        /// </summary>
        public static string FALongArrowDown => "\uF175";

        #endregion

        #region FALongArrowLeft - Js

        public static string FALongArrowLeft => "\uF177";

        #endregion

        #region FALongArrowRight - Js

        public static string FALongArrowRight => "\uF178";

        #endregion

        #region FALongArrowUp - Js

        public static string FALongArrowUp => "\uF176";

        #endregion

        #region FALoveseat - Js

        public static string FALoveseat => "\uF4CC";

        #endregion

        #region FALowVision - Js

        public static string FALowVision => "\uF2A8";

        #endregion

        #region FALuchador - Js

        public static string FALuchador => "\uF455";

        #endregion

        #region FALuggageCart - Js

        public static string FALuggageCart => "\uF59D";

        #endregion

        #region FALungs - Js

        public static string FALungs => "\uF604";

        #endregion

        #region FAMace - Js

        public static string FAMace => "\uF6F8";

        #endregion

        #region FAMagic - Js

        public static string FAMagic => "\uF0D0";

        #endregion

        #region FAMagnet - Js

        public static string FAMagnet => "\uF076";

        #endregion

        #region FAMailBulk - Js

        public static string FAMailBulk => "\uF674";

        #endregion

        #region FAMailbox - Js

        public static string FAMailbox => "\uF813";

        #endregion

        #region FAMale - Js

        public static string FAMale => "\uF183";

        #endregion

        #region FAMandolin - Js

        public static string FAMandolin => "\uF6F9";

        #endregion

        #region FAMap - Js

        public static string FAMap => "\uF279";

        #endregion

        #region FAMapMarked - Js

        public static string FAMapMarked => "\uF59F";

        #endregion

        #region FAMapAlt - Js

        public static string FAMapAlt => "\uF5A0";

        #endregion

        #region FAMapMarker - Js

        /// <summary>
        /// FAMapMarker is F041 and MapMarkerAlt F3C5. AltSlash, Check, Edit, Exclamation, Minus,
        /// Plus, Question, Slash, Smile and Times fill F605 to F60E in name order.
        /// </summary>
        public static string FAMapMarker => "\uF041";

        #endregion

        #region FAMapMarkerAlt - Js

        public static string FAMapMarkerAlt => "\uF3C5";

        #endregion

        #region FAMapMarkerAltSlash - Js

        public static string FAMapMarkerAltSlash => "\uF605";

        #endregion

        #region FAMapMarkerCheck - Js

        public static string FAMapMarkerCheck => "\uF606";

        #endregion

        #region FAMapMarkerEdit - Js

        public static string FAMapMarkerEdit => "\uF607";

        #endregion

        #region FAMapMarkerExclamation - Js

        public static string FAMapMarkerExclamation => "\uF608";

        #endregion

        #region FAMapMarkerMinus - Js

        public static string FAMapMarkerMinus => "\uF609";

        #endregion

        #region FAMapMarkerPlus - Js

        public static string FAMapMarkerPlus => "\uF60A";

        #endregion

        #region FAMapMarkerQuestion - Js

        public static string FAMapMarkerQuestion => "\uF60B";

        #endregion

        #region FAMapMarkerSlash - Js

        public static string FAMapMarkerSlash => "\uF60C";

        #endregion

        #region FAMapMarkerSmile - Js

        public static string FAMapMarkerSmile => "\uF60D";

        #endregion

        #region FAMapMarkerTimes - Js

        public static string FAMapMarkerTimes => "\uF60E";

        #endregion

        #region FAMapPin - Js

        public static string FAMapPin => "\uF276";

        #endregion

        #region FAMapSigns - Js

        public static string FAMapSigns => "\uF277";

        #endregion

        #region FAMarker - Js

        public static string FAMarker => "\uF5A1";

        #endregion

        #region FAMars - Js

        /// <summary>
        /// The gender symbols are spread through F221 to F22D. Venus F221, Mars F222, Mercury F223,
        /// Transgender F224, TransgenderAlt F225, VenusDouble F226, MarsDouble F227, VenusMars
        /// F228, MarsStroke F229, MarsStrokeV F22A, MarsStrokeH F22B, Neuter F22C, Genderless F22D.
        /// </summary>
        public static string FAMars => "\uF222";

        #endregion

        #region FAMarsDouble - Js

        public static string FAMarsDouble => "\uF227";

        #endregion

        #region FAMarsStroke - Js

        public static string FAMarsStroke => "\uF229";

        #endregion

        #region FAMarsStrokeH - Js

        public static string FAMarsStrokeH => "\uF22B";

        #endregion

        #region FAMarsStrokeV - Js

        public static string FAMarsStrokeV => "\uF22A";

        #endregion

        #region FAMask - Js

        public static string FAMask => "\uF6FA";

        #endregion

        #region FAMeat - Js

        public static string FAMeat => "\uF814";

        #endregion

        #region FAMedal - Js

        public static string FAMedal => "\uF5A2";

        #endregion

        #region FAMedkit - Js

        public static string FAMedkit => "\uF0FA";

        #endregion

        #region FAMegaphone - Js

        public static string FAMegaphone => "\uF675";

        #endregion

        #region FAMeh - Js

        /// <summary>
        /// FAMeh is F11A, while MehBlank and MehRollingEyes are adjacent at F5A4 and F5A5.
        /// </summary>
        public static string FAMeh => "\uF11A";

        #endregion

        #region FAMehBlank - Js

        public static string FAMehBlank => "\uF5A4";

        #endregion

        #region FAMehRollingEyes - Js

        public static string FAMehRollingEyes => "\uF5A5";

        #endregion

        #region FAMemory - Js

        public static string FAMemory => "\uF538";

        #endregion

        #region FAMenorah - Js

        public static string FAMenorah => "\uF676";

        #endregion

        #region FAMercury - Js

        public static string FAMercury => "\uF223";

        #endregion

        #region FAMeteor - Js

        public static string FAMeteor => "\uF753";

        #endregion

        #region FAMicrochip - Js

        public static string FAMicrochip => "\uF2DB";

        #endregion

        #region FAMicrophone - Js

        /// <summary>
        /// FAMicrophone (F130) and MicrophoneSlash (F131) are adjacent. The Alt form is F3C9, its
        /// slash is F539 and Stand is F8CB.
        /// </summary>
        public static string FAMicrophone => "\uF130";

        #endregion

        #region FAMicrophoneAlt - Js

        public static string FAMicrophoneAlt => "\uF3C9";

        #endregion

        #region FAMicrophoneAltSlash - Js

        public static string FAMicrophoneAltSlash => "\uF539";

        #endregion

        #region FAMicrophoneSlash - Js

        public static string FAMicrophoneSlash => "\uF131";

        #endregion

        #region FAMicrophoneStand - Js

        public static string FAMicrophoneStand => "\uF8CB";

        #endregion

        #region FAMicroscope - Js

        public static string FAMicroscope => "\uF610";

        #endregion

        #region FAMicrowave - Js

        public static string FAMicrowave => "\uF91B";

        #endregion

        #region FAMindShare - Js

        public static string FAMindShare => "\uF677";

        #endregion

        #region FAMinus - Js

        /// <summary>
        /// Minus, Plus and Times share shape suffixes with unrelated codes. Circle is F056, F055
        /// and F057. Hexagon is F307, F300 and F2EE. Octagon is F308, F301 and F2F0. Square is
        /// F146, F0FE and F2D3. Each shape needs its own value.
        /// </summary>
        public static string FAMinus => "\uF068";

        #endregion

        #region FAMinusCircle - Js

        public static string FAMinusCircle => "\uF056";

        #endregion

        #region FAMinusHexagon - Js

        public static string FAMinusHexagon => "\uF307";

        #endregion

        #region FAMinusOctagon - Js

        public static string FAMinusOctagon => "\uF308";

        #endregion

        #region FAMinusSquare - Js

        public static string FAMinusSquare => "\uF146";

        #endregion

        #region FAMistletoe - Js

        public static string FAMistletoe => "\uF7B4";

        #endregion

        #region FAMitten - Js

        public static string FAMitten => "\uF7B5";

        #endregion

        #region FAMobile - Js

        /// <summary>
        /// The mobile entries run F10B, Alt F3CD, Android F3CE, AndroidAlt F3CF. They mirror the
        /// tablet entries F10A and F3FA to F3FC.
        /// </summary>
        public static string FAMobile => "\uF10B";

        #endregion

        #region FAMobileAlt - Js

        public static string FAMobileAlt => "\uF3CD";

        #endregion

        #region FAMobileAndroid - Js

        public static string FAMobileAndroid => "\uF3CE";

        #endregion

        #region FAMobileAndroidAlt - Js

        public static string FAMobileAndroidAlt => "\uF3CF";

        #endregion

        #region FAMoneyBill - Js

        /// <summary>
        /// Money entries: Bill F0D6 and BillAlt F3D1. BillWave, BillWaveAlt, Check and CheckAlt
        /// take F53A to F53D. CheckEdit and CheckEditAlt are F872 and F873.
        /// </summary>
        public static string FAMoneyBill => "\uF0D6";

        #endregion

        #region FAMoneyBillAlt - Js

        public static string FAMoneyBillAlt => "\uF3D1";

        #endregion

        #region FAMoneyBillWave - Js

        public static string FAMoneyBillWave => "\uF53A";

        #endregion

        #region FAMoneyBillWaveAlt - Js

        public static string FAMoneyBillWaveAlt => "\uF53B";

        #endregion

        #region FAMoneyCheck - Js

        public static string FAMoneyCheck => "\uF53C";

        #endregion

        #region FAMoneyCheckAlt - Js

        public static string FAMoneyCheckAlt => "\uF53D";

        #endregion

        #region FAMoneyCheckEdit - Js

        public static string FAMoneyCheckEdit => "\uF872";

        #endregion

        #region FAMoneyCheckEditAlt - Js

        public static string FAMoneyCheckEditAlt => "\uF873";

        #endregion

        #region FAMonitorHeartRate - Js

        public static string FAMonitorHeartRate => "\uF611";

        #endregion

        #region FAMonkey - Js

        public static string FAMonkey => "\uF6FB";

        #endregion

        #region FAMonument - Js

        public static string FAMonument => "\uF5A6";

        #endregion

        #region FAMoon - Js

        public static string FAMoon => "\uF186";

        #endregion

        #region FAMoonCloud - Js

        public static string FAMoonCloud => "\uF754";

        #endregion

        #region FAMoonStars - Js

        public static string FAMoonStars => "\uF755";

        #endregion

        #region FAMortarPestle - Js

        public static string FAMortarPestle => "\uF5A7";

        #endregion

        #region FAMosque - Js

        public static string FAMosque => "\uF678";

        #endregion

        #region FAMotorcycle - Js

        public static string FAMotorcycle => "\uF21C";

        #endregion

        #region FAMountain - Js

        public static string FAMountain => "\uF6FC";

        #endregion

        #region FAMountains - Js

        public static string FAMountains => "\uF6FD";

        #endregion

        #region FAMouse - Js

        public static string FAMouse => "\uF8CC";

        #endregion

        #region FAMouseAlt - Js

        public static string FAMouseAlt => "\uF8CD";

        #endregion

        #region FAMousePointer - Js

        public static string FAMousePointer => "\uF245";

        #endregion

        #region FAMp3Player - Js

        public static string FAMp3Player => "\uF8CE";

        #endregion

        #region FAMug - Js

        public static string FAMug => "\uF874";

        #endregion

        #region FAMugHot - Js

        public static string FAMugHot => "\uF7B6";

        #endregion

        #region FAMugMarshmallows - Js

        public static string FAMugMarshmallows => "\uF7B7";

        #endregion

        #region FAMugTea - Js

        public static string FAMugTea => "\uF875";

        #endregion

        #region FAMusic - Js

        /// <summary>
        /// FAMusic is F001. Alt, AltSlash and Slash take F8CF to F8D1 in name order.
        /// </summary>
        public static string FAMusic => "\uF001";

        #endregion

        #region FAMusicAlt - Js

        public static string FAMusicAlt => "\uF8CF";

        #endregion

        #region FAMusicAltSlash - Js

        public static string FAMusicAltSlash => "\uF8D0";

        #endregion

        #region FAMusicSlash - Js

        public static string FAMusicSlash => "\uF8D1";

        #endregion

        #region FANarwhal - Js

        public static string FANarwhal => "\uF6FE";

        #endregion

        #region FANetworkWired - Js

        public static string FANetworkWired => "\uF6FF";

        #endregion

        #region FANeuter - Js

        public static string FANeuter => "\uF22C";

        #endregion

        #region FANewspaper - Js

        public static string FANewspaper => "\uF1EA";

        #endregion

        #region FANotEqual - Js

        public static string FANotEqual => "\uF53E";

        #endregion

        #region FANotesMedical - Js

        public static string FANotesMedical => "\uF481";

        #endregion

        #region FAObjectGroup - Js

        public static string FAObjectGroup => "\uF247";

        #endregion

        #region FAObjectUngroup - Js

        public static string FAObjectUngroup => "\uF248";

        #endregion

        #region FAOctagon - Js

        public static string FAOctagon => "\uF306";

        #endregion

        #region FAOilCan - Js

        public static string FAOilCan => "\uF613";

        #endregion

        #region FAOilTemp - Js

        public static string FAOilTemp => "\uF614";

        #endregion

        #region FAOm - Js

        public static string FAOm => "\uF679";

        #endregion
        #region FAOmega - Js

        public static string FAOmega => "\uF67A";

        #endregion

        #region FAOrnament - Js

        public static string FAOrnament => "\uF7B8";

        #endregion

        #region FAOtter - Js

        public static string FAOtter => "\uF700";

        #endregion

        #region FAOutdent - Js

        public static string FAOutdent => "\uF03B";

        #endregion

        #region FAOutlet - Js

        public static string FAOutlet => "\uF91C";

        #endregion

        #region FAOven - Js

        public static string FAOven => "\uF91D";

        #endregion

        #region FAOverline - Js

        public static string FAOverline => "\uF876";

        #endregion
        
        #region FAPageBreak - Js

        public static string FAPageBreak => "\uF877";

        #endregion

        #region FAPager - Js

        public static string FAPager => "\uF815";

        #endregion

        #region FAPaintBrush - Js

        public static string FAPaintBrush => "\uF1FC";

        #endregion

        #region FAPaintBrushAlt - Js

        public static string FAPaintBrushAlt => "\uF5A9";

        #endregion

        #region FAPaintRoller - Js

        public static string FAPaintRoller => "\uF5AA";

        #endregion

        #region FAPalette - Js

        public static string FAPalette => "\uF53F";

        #endregion

        #region FAPallet - Js

        public static string FAPallet => "\uF482";

        #endregion

        #region FAPalletAlt - Js

        public static string FAPalletAlt => "\uF483";

        #endregion

        #region FAPaperPlane - Js

        public static string FAPaperPlane => "\uF1D8";

        #endregion

        #region FAPaperclip - Js

        public static string FAPaperclip => "\uF0C6";

        #endregion

        #region FAParachuteBox - Js

        public static string FAParachuteBox => "\uF4CD";

        #endregion

        #region FAParagraph - Js

        public static string FAParagraph => "\uF1DD";

        #endregion

        #region FAParagraphRtl - Js

        public static string FAParagraphRtl => "\uF878";

        #endregion

        #region FAParking - Js

        /// <summary>
        /// FAParking is F540. Circle, CircleSlash and Slash take F615 to F617.
        /// </summary>
        public static string FAParking => "\uF540";

        #endregion

        #region FAParkingCircle - Js

        public static string FAParkingCircle => "\uF615";

        #endregion

        #region FAParkingCircleSlash - Js

        public static string FAParkingCircleSlash => "\uF616";

        #endregion

        #region FAParkingSlash - Js

        public static string FAParkingSlash => "\uF617";

        #endregion

        #region FAPassport - Js

        public static string FAPassport => "\uF5AB";

        #endregion

        #region FAPastafarianism - Js

        public static string FAPastafarianism => "\uF67B";

        #endregion

        #region FAPaste - Js

        public static string FAPaste => "\uF0EA";

        #endregion

        #region FAPause - Js

        public static string FAPause => "\uF04C";

        #endregion

        #region FAPauseCircle - Js

        public static string FAPauseCircle => "\uF28B";

        #endregion

        #region FAPaw - Js

        /// <summary>
        /// FAPaw is F1B0, while PawAlt and PawClaws are adjacent at F701 and F702.
        /// </summary>
        public static string FAPaw => "\uF1B0";

        #endregion

        #region FAPawAlt - Js

        public static string FAPawAlt => "\uF701";

        #endregion

        #region FAPawClaws - Js

        public static string FAPawClaws => "\uF702";

        #endregion

        #region FAPeace - Js

        public static string FAPeace => "\uF67C";

        #endregion

        #region FAPegasus - Js

        public static string FAPegasus => "\uF703";

        #endregion

        #region FAPen - Js

        /// <summary>
        /// FAPen (F304) and FAPenAlt (F305) follow FAPencilAlt (F303). Plain FAPencil is far lower
        /// at F040.
        /// </summary>
        public static string FAPen => "\uF304";

        #endregion

        #region FAPenAlt - Js

        public static string FAPenAlt => "\uF305";

        #endregion

        #region FAPenFancy - Js

        public static string FAPenFancy => "\uF5AC";

        #endregion

        #region FAPenNib - Js

        public static string FAPenNib => "\uF5AD";

        #endregion

        #region FAPenSquare - Js

        public static string FAPenSquare => "\uF14B";

        #endregion

        #region FAPencil - Js

        public static string FAPencil => "\uF040";

        #endregion

        #region FAPencilAlt - Js

        public static string FAPencilAlt => "\uF303";

        #endregion

        #region FAPencilPaintbrush - Js

        public static string FAPencilPaintbrush => "\uF618";

        #endregion

        #region FAPencilRuler - Js

        public static string FAPencilRuler => "\uF5AE";

        #endregion

        #region FAPennant - Js

        public static string FAPennant => "\uF456";

        #endregion

        #region FAPeopleCarry - Js

        public static string FAPeopleCarry => "\uF4CE";

        #endregion

        #region FAPepperHot - Js

        public static string FAPepperHot => "\uF816";

        #endregion

        #region FAPercent - Js

        public static string FAPercent => "\uF295";

        #endregion

        #region FAPercentage - Js

        public static string FAPercentage => "\uF541";

        #endregion

        #region FAPersonBooth - Js

        /// <summary>
        /// The person entries: Carry, Dolly and DollyEmpty take F4CF to F4D1, and Booth and Sign
        /// are F756 and F757.
        /// </summary>
        public static string FAPersonBooth => "\uF756";

        #endregion

        #region FAPersonCarry - Js

        public static string FAPersonCarry => "\uF4CF";

        #endregion

        #region FAPersonDolly - Js

        public static string FAPersonDolly => "\uF4D0";

        #endregion

        #region FAPersonDollyEmpty - Js

        public static string FAPersonDollyEmpty => "\uF4D1";

        #endregion

        #region FAPersonSign - Js

        public static string FAPersonSign => "\uF757";

        #endregion

        #region FAPhone - Js

        /// <summary>
        /// FAPhone is F095 and PhoneSquare F098. PhoneAlt, Laptop and SquareAlt fall in F879 to
        /// F87B, though not in name order.
        /// </summary>
        public static string FAPhone => "\uF095";

        #endregion

        #region FAPhoneAlt - Js

        public static string FAPhoneAlt => "\uF879";

        #endregion

        #region FAPhoneLaptop - Js

        public static string FAPhoneLaptop => "\uF87A";

        #endregion

        #region FAPhoneOffice - Js

        public static string FAPhoneOffice => "\uF67D";

        #endregion

        #region FAPhonePlus - Js

        public static string FAPhonePlus => "\uF4D2";

        #endregion

        #region FAPhoneRotary - Js

        public static string FAPhoneRotary => "\uF8D3";

        #endregion

        #region FAPhoneSlash - Js

        public static string FAPhoneSlash => "\uF3DD";

        #endregion

        #region FAPhoneSquare - Js

        public static string FAPhoneSquare => "\uF098";

        #endregion

        #region FAPhoneSquareAlt - Js

        public static string FAPhoneSquareAlt => "\uF87B";

        #endregion

        #region FAPhoneVolume - Js

        public static string FAPhoneVolume => "\uF2A0";

        #endregion

        #region FAPhotoVideo - Js

        public static string FAPhotoVideo => "\uF87C";

        #endregion

        #region FAPi - Js

        public static string FAPi => "\uF67E";

        #endregion

        #region FAPiano - Js

        public static string FAPiano => "\uF8D4";

        #endregion

        #region FAPianoKeyboard - Js

        public static string FAPianoKeyboard => "\uF8D5";

        #endregion

        #region FAPie - Js

        public static string FAPie => "\uF705";

        #endregion

        #region FAPig - Js

        public static string FAPig => "\uF706";

        #endregion

        #region FAPiggyBank - Js

        public static string FAPiggyBank => "\uF4D3";

        #endregion

        #region FAPills - Js

        public static string FAPills => "\uF484";

        #endregion

        #region FAPizza - Js

        public static string FAPizza => "\uF817";

        #endregion

        #region FAPizzaSlice - Js

        public static string FAPizzaSlice => "\uF818";

        #endregion

        #region FAPlaceOfWorship - Js

        public static string FAPlaceOfWorship => "\uF67F";

        #endregion

        #region FAPlane - Js

        /// <summary>
        /// FAPlane is F072 and PlaneAlt F3DE. Arrival and Departure are adjacent at F5AF and F5B0.
        /// </summary>
        public static string FAPlane => "\uF072";

        #endregion

        #region FAPlaneAlt - Js

        public static string FAPlaneAlt => "\uF3DE";

        #endregion

        #region FAPlaneArrival - Js

        public static string FAPlaneArrival => "\uF5AF";

        #endregion

        #region FAPlaneDeparture - Js

        public static string FAPlaneDeparture => "\uF5B0";

        #endregion

        #region FAPlanetMoon - Js

        public static string FAPlanetMoon => "\uF91F";

        #endregion

        #region FAPlanetRinged - Js

        public static string FAPlanetRinged => "\uF920";

        #endregion

        #region FAPlay - Js

        public static string FAPlay => "\uF04B";

        #endregion

        #region FAPlayCircle - Js

        public static string FAPlayCircle => "\uF144";

        #endregion

        #region FAPlug - Js

        public static string FAPlug => "\uF1E6";

        #endregion

        #region FAPlus - Js

        public static string FAPlus => "\uF067";

        #endregion

        #region FAPlusCircle - Js

        public static string FAPlusCircle => "\uF055";

        #endregion

        #region FAPlusHexagon - Js

        public static string FAPlusHexagon => "\uF300";

        #endregion

        #region FAPlusOctagon - Js

        public static string FAPlusOctagon => "\uF301";

        #endregion

        #region FAPlusSquare - Js

        public static string FAPlusSquare => "\uF0FE";

        #endregion

        #region FAPodcast - Js

        public static string FAPodcast => "\uF2CE";

        #endregion

        #region FAPodium - Js

        public static string FAPodium => "\uF680";

        #endregion

        #region FAPodiumStar - Js

        public static string FAPodiumStar => "\uF758";

        #endregion

        #region FAPoliceBox - Js

        public static string FAPoliceBox => "\uF921";

        #endregion

        #region FAPoll - Js

        /// <summary>
        /// Poll and PollH are adjacent at F681 and F682. PollPeople is at F759.
        /// </summary>
        public static string FAPoll => "\uF681";

        #endregion

        #region FAPollH - Js

        public static string FAPollH => "\uF682";

        #endregion

        #region FAPollPeople - Js

        public static string FAPollPeople => "\uF759";

        #endregion

        #region FAPoo - Js

        public static string FAPoo => "\uF2FE";

        #endregion

        #region FAPooStorm - Js

        public static string FAPooStorm => "\uF75A";

        #endregion

        #region FAPoop - Js

        public static string FAPoop => "\uF619";

        #endregion

        #region FAPopcorn - Js

        public static string FAPopcorn => "\uF819";

        #endregion

        #region FAPortalEnter - Js

        public static string FAPortalEnter => "\uF922";

        #endregion

        #region FAPortalExit - Js

        public static string FAPortalExit => "\uF923";

        #endregion

        #region FAPortrait - Js

        public static string FAPortrait => "\uF3E0";

        #endregion

        #region FAPoundSign - Js

        public static string FAPoundSign => "\uF154";

        #endregion

        #region FAPowerOff - Js

        public static string FAPowerOff => "\uF011";

        #endregion

        #region FAPray - Js

        public static string FAPray => "\uF683";

        #endregion

        #region FAPrayingHands - Js

        public static string FAPrayingHands => "\uF684";

        #endregion

        #region FAPrescription - Js

        public static string FAPrescription => "\uF5B1";

        #endregion

        #region FAPrescriptionBottle - Js

        public static string FAPrescriptionBottle => "\uF485";

        #endregion

        #region FAPrescriptionBottleAlt - Js

        public static string FAPrescriptionBottleAlt => "\uF486";

        #endregion

        #region FAPresentation - Js

        public static string FAPresentation => "\uF685";

        #endregion

        #region FAPrint - Js

        public static string FAPrint => "\uF02F";

        #endregion

        #region FAPrintSearch - Js

        public static string FAPrintSearch => "\uF81A";

        #endregion

        #region FAPrintSlash - Js

        public static string FAPrintSlash => "\uF686";

        #endregion

        #region FAProcedures - Js

        public static string FAProcedures => "\uF487";

        #endregion

        #region FAProjectDiagram - Js

        public static string FAProjectDiagram => "\uF542";

        #endregion

        #region FAProjector - Js

        public static string FAProjector => "\uF8D6";

        #endregion

        #region FAPumpkin - Js

        public static string FAPumpkin => "\uF707";

        #endregion

        #region FAPuzzlePiece - Js

        public static string FAPuzzlePiece => "\uF12E";

        #endregion
        
        #region FAQrcode - Js

        public static string FAQrcode => "\uF029";

        #endregion

        #region FAQuestion - Js

        /// <summary>
        /// The question entries: plain F128, Circle F059, Square F2FD.
        /// </summary>
        public static string FAQuestion => "\uF128";

        #endregion

        #region FAQuestionCircle - Js

        public static string FAQuestionCircle => "\uF059";

        #endregion

        #region FAQuestionSquare - Js

        public static string FAQuestionSquare => "\uF2FD";

        #endregion

        #region FAQuidditch - Js

        public static string FAQuidditch => "\uF458";

        #endregion

        #region FAQuoteLeft - Js

        public static string FAQuoteLeft => "\uF10D";

        #endregion

        #region FAQuoteRight - Js

        public static string FAQuoteRight => "\uF10E";

        #endregion

        #region FAQuran - Js

        public static string FAQuran => "\uF687";

        #endregion

        #region FARabbit - Js

        public static string FARabbit => "\uF708";

        #endregion

        #region FARabbitFast - Js

        public static string FARabbitFast => "\uF709";

        #endregion

        #region FARacquet - Js

        public static string FARacquet => "\uF45A";

        #endregion

        #region FARadar - Js

        public static string FARadar => "\uF924";

        #endregion

        #region FARadiation - Js

        public static string FARadiation => "\uF7B9";

        #endregion

        #region FARadiationAlt - Js

        public static string FARadiationAlt => "\uF7BA";

        #endregion

        #region FARadio - Js

        public static string FARadio => "\uF8D7";

        #endregion

        #region FARadioAlt - Js

        public static string FARadioAlt => "\uF8D8";

        #endregion

        #region FARainbow - Js

        public static string FARainbow => "\uF75B";

        #endregion

        #region FARaindrops - Js

        public static string FARaindrops => "\uF75C";

        #endregion

        #region FARam - Js

        public static string FARam => "\uF70A";

        #endregion

        #region FARampLoading - Js

        public static string FARampLoading => "\uF4D4";

        #endregion

        #region FARandom - Js

        public static string FARandom => "\uF074";

        #endregion

        #region FARaygun - Js

        public static string FARaygun => "\uF925";

        #endregion

        #region FAReceipt - Js

        public static string FAReceipt => "\uF543";

        #endregion

        #region FARecordVinyl - Js

        public static string FARecordVinyl => "\uF8D9";

        #endregion

        #region FARectangleLandscape - Js

        /// <summary>
        /// The three rectangle entries take F2FA to F2FC in name order: Landscape, Portrait, Wide.
        /// </summary>
        public static string FARectangleLandscape => "\uF2FA";

        #endregion

        #region FARectanglePortrait - Js

        public static string FARectanglePortrait => "\uF2FB";

        #endregion

        #region FARectangleWide - Js

        public static string FARectangleWide => "\uF2FC";

        #endregion

        #region FARecycle - Js

        public static string FARecycle => "\uF1B8";

        #endregion

        #region FARedo - Js

        /// <summary>
        /// FARedo is F01E and its Alt F2F9. They are the counterparts of FAUndo F0E2 and FAUndoAlt
        /// F2EA further down.
        /// </summary>
        public static string FARedo => "\uF01E";

        #endregion

        #region FARedoAlt - Js

        public static string FARedoAlt => "\uF2F9";

        #endregion

        #region FARefrigerator - Js

        public static string FARefrigerator => "\uF926";

        #endregion

        #region FARegistered - Js

        public static string FARegistered => "\uF25D";

        #endregion

        #region FARemoveFormat - Js

        public static string FARemoveFormat => "\uF87D";

        #endregion

        #region FARepeat - Js

        /// <summary>
        /// The repeat entries run F363 (plain), F364 (Alt), F365 (Repeat1) and F366 (Repeat1Alt).
        /// So code order differs from name order, which puts Repeat1 before RepeatAlt.
        /// </summary>
        public static string FARepeat => "\uF363";

        #endregion

        #region FARepeat1 - Js

        public static string FARepeat1 => "\uF365";

        #endregion

        #region FARepeat1Alt - Js

        public static string FARepeat1Alt => "\uF366";

        #endregion

        #region FARepeatAlt - Js

        public static string FARepeatAlt => "\uF364";

        #endregion

        #region FAReply - Js

        /// <summary>
        /// FAReply is F3E5 while FAReplyAll is F122, so the two are not adjacent.
        /// </summary>
        public static string FAReply => "\uF3E5";

        #endregion

        #region FAReplyAll - Js

        public static string FAReplyAll => "\uF122";

        #endregion

        #region FARepublican - Js

        public static string FARepublican => "\uF75E";

        #endregion

        #region FARestroom - Js

        public static string FARestroom => "\uF7BD";

        #endregion

        #region FARetweet - Js

        public static string FARetweet => "\uF079";

        #endregion

        #region FARetweetAlt - Js

        public static string FARetweetAlt => "\uF361";

        #endregion

        #region FARibbon - Js

        public static string FARibbon => "\uF4D6";

        #endregion

        #region FARing - Js

        public static string FARing => "\uF70B";

        #endregion

        #region FARingsWedding - Js

        public static string FARingsWedding => "\uF81B";

        #endregion

        #region FARoad - Js

        public static string FARoad => "\uF018";

        #endregion

        #region FARobot - Js

        public static string FARobot => "\uF544";

        #endregion

        #region FARocket - Js

        public static string FARocket => "\uF135";

        #endregion

        #region FARocketLaunch - Js

        public static string FARocketLaunch => "\uF927";

        #endregion

        #region FARoute - Js

        public static string FARoute => "\uF4D7";

        #endregion

        #region FARouteHighway - Js

        public static string FARouteHighway => "\uF61A";

        #endregion

        #region FARouteInterstate - Js

        public static string FARouteInterstate => "\uF61B";

        #endregion

        #region FARouter - Js

        public static string FARouter => "\uF8DA";

        #endregion

        #region FARss - Js

        public static string FARss => "\uF09E";

        #endregion

        #region FARssSquare - Js

        public static string FARssSquare => "\uF143";

        #endregion

        #region FARubleSign - Js

        public static string FARubleSign => "\uF158";

        #endregion

        #region FARuler - Js

        public static string FARuler => "\uF545";

        #endregion

        #region FARulerCombined - Js

        public static string FARulerCombined => "\uF546";

        #endregion

        #region FARulerHorizontal - Js

        public static string FARulerHorizontal => "\uF547";

        #endregion

        #region FARulerTriangle - Js

        public static string FARulerTriangle => "\uF61C";

        #endregion

        #region FARulerVertical - Js

        public static string FARulerVertical => "\uF548";

        #endregion

        #region FARunning - Js

        public static string FARunning => "\uF70C";

        #endregion

        #region FARupeeSign - Js

        public static string FARupeeSign => "\uF156";

        #endregion

        #region FARv - Js

        public static string FARv => "\uF7BE";

        #endregion

        #region FASack - Js

        public static string FASack => "\uF81C";

        #endregion

        #region FASackDollar - Js

        public static string FASackDollar => "\uF81D";

        #endregion

        #region FASadCry - Js

        public static string FASadCry => "\uF5B3";

        #endregion

        #region FASadTear - Js

        public static string FASadTear => "\uF5B4";

        #endregion

        #region FASalad - Js

        public static string FASalad => "\uF81E";

        #endregion

        #region FASandwich - Js

        public static string FASandwich => "\uF81F";

        #endregion

        #region FASatellite - Js

        public static string FASatellite => "\uF7BF";

        #endregion

        #region FASatelliteDish - Js

        public static string FASatelliteDish => "\uF7C0";

        #endregion

        #region FASausage - Js

        public static string FASausage => "\uF820";

        #endregion

        #region FASave - Js

        public static string FASave => "\uF0C7";

        #endregion

        #region FASaxHot - Js

        public static string FASaxHot => "\uF8DB";

        #endregion

        #region FASaxophone - Js

        public static string FASaxophone => "\uF8DC";

        #endregion

        #region FAScalpel - Js

        public static string FAScalpel => "\uF61D";

        #endregion

        #region FAScalpelPath - Js

        public static string FAScalpelPath => "\uF61E";

        #endregion

        #region FAScanner - Js

        /// <summary>
        /// FAScanner, ScannerKeyboard and ScannerTouchscreen are F488, F489 and F48A. ScannerImage
        /// is at F8F3.
        /// </summary>
        public static string FAScanner => "\uF488";

        #endregion

        #region FAScannerImage - Js

        public static string FAScannerImage => "\uF8F3";

        #endregion

        #region FAScannerKeyboard - Js

        public static string FAScannerKeyboard => "\uF489";

        #endregion

        #region FAScannerTouchscreen - Js

        public static string FAScannerTouchscreen => "\uF48A";

        #endregion

        #region FAScarecrow - Js

        public static string FAScarecrow => "\uF70D";

        #endregion

        #region FAScarf - Js

        public static string FAScarf => "\uF7C1";

        #endregion

        #region FASchool - Js

        public static string FASchool => "\uF549";

        #endregion

        #region FAScrewdriver - Js

        public static string FAScrewdriver => "\uF54A";

        #endregion

        #region FAScroll - Js

        public static string FAScroll => "\uF70E";

        #endregion

        #region FAScrollOld - Js

        public static string FAScrollOld => "\uF70F";

        #endregion

        #region FAScrubber - Js

        public static string FAScrubber => "\uF2F8";

        #endregion

        #region FAScythe - Js

        public static string FAScythe => "\uF710";

        #endregion

        #region FASdCard - Js

        public static string FASdCard => "\uF7C2";

        #endregion

        #region FASearch - Js

        /// <summary>
        /// FASearch is F002. SearchPlus (F00E) and SearchMinus (F010) are near it, and SearchDollar
        /// and SearchLocation are adjacent at F688 and F689.
        /// </summary>
        public static string FASearch => "\uF002";

        #endregion

        #region FASearchDollar - Js

        public static string FASearchDollar => "\uF688";

        #endregion

        #region FASearchLocation - Js

        public static string FASearchLocation => "\uF689";

        #endregion

        #region FASearchMinus - Js

        public static string FASearchMinus => "\uF010";

        #endregion

        #region FASearchPlus - Js

        public static string FASearchPlus => "\uF00E";

        #endregion

        #region FASeedling - Js

        public static string FASeedling => "\uF4D8";

        #endregion

        #region FASendBack - Js

        public static string FASendBack => "\uF87E";

        #endregion

        #region FASendBackward - Js

        public static string FASendBackward => "\uF87F";

        #endregion

        #region FASensor - Js

        /// <summary>
        /// FASensor and Alert, Fire, On and Smoke take F928 to F92C in name order.
        /// </summary>
        public static string FASensor => "\uF928";

        #endregion

        #region FASensorAlert - Js

        public static string FASensorAlert => "\uF929";

        #endregion

        #region FASensorFire - Js

        public static string FASensorFire => "\uF92A";

        #endregion

        #region FASensorOn - Js

        public static string FASensorOn => "\uF92B";

        #endregion

        #region FASensorSmoke - Js

        public static string FASensorSmoke => "\uF92C";

        #endregion

        #region FAServer - Js

        public static string FAServer => "\uF233";

        #endregion

        #region FAShapes - Js

        public static string FAShapes => "\uF61F";

        #endregion

        #region FAShare - Js
        /// <summary>
        /// FAShare is F064 and ShareAll F367, the code right after Repeat1Alt. ShareAlt and
        /// ShareAltSquare are adjacent at F1E0 and F1E1.
        /// </summary>
        public static string FAShare => "\uF064";

        #endregion

        #region FAShareAll - Js

        public static string FAShareAll => "\uF367";

        #endregion

        #region FAShareAlt - Js

        public static string FAShareAlt => "\uF1E0";

        #endregion

        #region FAShareAltSquare - Js

        public static string FAShareAltSquare => "\uF1E1";

        #endregion

        #region FAShareSquare - Js

        public static string FAShareSquare => "\uF14D";

        #endregion

        #region FASheep - Js

        public static string FASheep => "\uF711";

        #endregion

        #region FAShekelSign - Js

        public static string FAShekelSign => "\uF20B";

        #endregion

        #region FAShield - Js

        /// <summary>
        /// FAShield is F132 and ShieldAlt F3ED. ShieldCheck (F2F7) and ShieldCross (F712) are
        /// unrelated in code.
        /// </summary>
        public static string FAShield => "\uF132";

        #endregion

        #region FAShieldAlt - Js

        public static string FAShieldAlt => "\uF3ED";

        #endregion

        #region FAShieldCheck - Js

        public static string FAShieldCheck => "\uF2F7";

        #endregion

        #region FAShieldCross - Js

        public static string FAShieldCross => "\uF712";

        #endregion

        #region FAShip - Js

        public static string FAShip => "\uF21A";

        #endregion

        #region FAShippingFast - Js

        public static string FAShippingFast => "\uF48B";

        #endregion

        #region FAShippingTimed - Js

        public static string FAShippingTimed => "\uF48C";

        #endregion

        #region FAShishKebab - Js

        public static string FAShishKebab => "\uF821";

        #endregion

        #region FAShoePrints - Js

        public static string FAShoePrints => "\uF54B";

        #endregion

        #region FAShoppingBag - Js

        public static string FAShoppingBag => "\uF290";

        #endregion

        #region FAShoppingBasket - Js

        public static string FAShoppingBasket => "\uF291";

        #endregion

        #region FAShoppingCart - Js

        public static string FAShoppingCart => "\uF07A";

        #endregion

        #region FAShovel - Js

        public static string FAShovel => "\uF713";

        #endregion

        #region FAShovelSnow - Js

        public static string FAShovelSnow => "\uF7C3";

        #endregion

        #region FAShower - Js

        public static string FAShower => "\uF2CC";

        #endregion

        #region FAShredder - Js

        public static string FAShredder => "\uF68A";

        #endregion

        #region FAShuttleVan - Js

        public static string FAShuttleVan => "\uF5B6";

        #endregion

        #region FAShuttlecock - Js

        public static string FAShuttlecock => "\uF45B";

        #endregion

        #region FASickle - Js

        public static string FASickle => "\uF822";

        #endregion

        #region FASigma - Js

        public static string FASigma => "\uF68B";

        #endregion

        #region FASign - Js

        public static string FASign => "\uF4D9";

        #endregion

        #region FASignIn - Js

        /// <summary>
        /// Sign-in and sign-out pair up: plain SignIn F090 with SignOut F08B, and SignInAlt F2F6
        /// with SignOutAlt F2F5.
        /// </summary>
        public static string FASignIn => "\uF090";

        #endregion

        #region FASignInAlt - Js

        public static string FASignInAlt => "\uF2F6";

        #endregion

        #region FASignLanguage - Js

        public static string FASignLanguage => "\uF2A7";

        #endregion

        #region FASignOut - Js

        public static string FASignOut => "\uF08B";

        #endregion

        #region FASignOutAlt - Js

        public static string FASignOutAlt => "\uF2F5";

        #endregion

        #region FASignal - Js

        /// <summary>
        /// Plain FASignal is F012. Signal1 through SignalSlash fill F68C to F695 in name order. So
        /// the numbered forms are F68B plus the number, for example Signal3 is F68B + 3 = F68E.
        /// </summary>
        public static string FASignal => "\uF012";

        #endregion

        #region FASignal1 - Js

        public static string FASignal1 => "\uF68C";

        #endregion

        #region FASignal2 - Js

        public static string FASignal2 => "\uF68D";

        #endregion

        #region FASignal3 - Js

        public static string FASignal3 => "\uF68E";

        #endregion

        #region FASignal4 - Js

        public static string FASignal4 => "\uF68F";

        #endregion

        #region FASignalAlt - Js

        public static string FASignalAlt => "\uF690";

        #endregion

        #region FASignalAlt1 - Js

        public static string FASignalAlt1 => "\uF691";

        #endregion

        #region FASignalAlt2 - Js

        public static string FASignalAlt2 => "\uF692";

        #endregion

        #region FASignalAlt3 - Js

        public static string FASignalAlt3 => "\uF693";

        #endregion

        #region FASignalAltSlash - Js

        public static string FASignalAltSlash => "\uF694";

        #endregion

        #region FASignalSlash - Js

        public static string FASignalSlash => "\uF695";

        #endregion

        #region FASignalStream - Js

        public static string FASignalStream => "\uF8DD";

        #endregion

        #region FASignature - Js

        public static string FASignature => "\uF5B7";

        #endregion

        #region FASimCard - Js

        public static string FASimCard => "\uF7C4";

        #endregion

        #region FASiren - Js

        public static string FASiren => "\uF92D";

        #endregion

        #region FASirenOn - Js

        public static string FASirenOn => "\uF92E";

        #endregion

        #region FASitemap - Js

        public static string FASitemap => "\uF0E8";

        #endregion

        #region FASkating - Js

        public static string FASkating => "\uF7C5";

        #endregion

        #region FASkeleton - Js

        public static string FASkeleton => "\uF620";

        #endregion

        #region FASkiJump - Js

        /// <summary>
        /// SkiJump through Snowplow fill F7C7 to F7D2 in name order, with Sms (F7CD) and Snowflakes
        /// (F7CF) inside the run. FASkating (F7C5) sits just before it.
        /// </summary>
        public static string FASkiJump => "\uF7C7";

        #endregion

        #region FASkiLift - Js

        public static string FASkiLift => "\uF7C8";

        #endregion

        #region FASkiing - Js

        public static string FASkiing => "\uF7C9";

        #endregion

        #region FASkiingNordic - Js

        public static string FASkiingNordic => "\uF7CA";

        #endregion

        #region FASkull - Js

        public static string FASkull => "\uF54C";

        #endregion

        #region FASkullCow - Js

        public static string FASkullCow => "\uF8DE";

        #endregion

        #region FASkullCrossbones - Js

        public static string FASkullCrossbones => "\uF714";

        #endregion

        #region FASlash - Js

        public static string FASlash => "\uF715";

        #endregion

        #region FASledding - Js

        public static string FASledding => "\uF7CB";

        #endregion

        #region FASleigh - Js

        public static string FASleigh => "\uF7CC";

        #endregion

        #region FASliders - Js

        /// <summary>
        /// FASliders is F1DE. SlidersHSquare, SlidersV and SlidersVSquare take F3F0 to F3F2.
        /// </summary>
        public static string FASliders => "\uF1DE";

        #endregion

        #region FASlidersHSquare - Js

        public static string FASlidersHSquare => "\uF3F0";

        #endregion

        #region FASlidersV - Js

        public static string FASlidersV => "\uF3F1";

        #endregion

        #region FASlidersVSquare - Js

        public static string FASlidersVSquare => "\uF3F2";

        #endregion

        #region FASmile - Js

        /// <summary>
        /// FASmile is F118 and SmileWink F4DA. SmileBeam and SmilePlus are adjacent at F5B8 and
        /// F5B9.
        /// </summary>
        public static string FASmile => "\uF118";

        #endregion

        #region FASmileBeam - Js

        public static string FASmileBeam => "\uF5B8";

        #endregion

        #region FASmilePlus - Js

        public static string FASmilePlus => "\uF5B9";

        #endregion

        #region FASmileWink - Js

        public static string FASmileWink => "\uF4DA";

        #endregion

        #region FASmog - Js

        public static string FASmog => "\uF75F";

        #endregion

        #region FASmoke - Js

        public static string FASmoke => "\uF760";

        #endregion

        #region FASmoking - Js

        public static string FASmoking => "\uF48D";

        #endregion

        #region FASmokingBan - Js

        public static string FASmokingBan => "\uF54D";

        #endregion

        #region FASms - Js

        public static string FASms => "\uF7CD";

        #endregion

        #region FASnake - Js

        public static string FASnake => "\uF716";

        #endregion

        #region FASnooze - Js

        public static string FASnooze => "\uF880";

        #endregion

        #region FASnowBlowing - Js

        public static string FASnowBlowing => "\uF761";

        #endregion

        #region FASnowboarding - Js

        public static string FASnowboarding => "\uF7CE";

        #endregion

        #region FASnowflake - Js

        public static string FASnowflake => "\uF2DC";

        #endregion

        #region FASnowflakes - Js

        public static string FASnowflakes => "\uF7CF";

        #endregion

        #region FASnowman - Js

        public static string FASnowman => "\uF7D0";

        #endregion

        #region FASnowmobile - Js

        public static string FASnowmobile => "\uF7D1";

        #endregion

        #region FASnowplow - Js

        public static string FASnowplow => "\uF7D2";

        #endregion

        #region FASocks - Js

        public static string FASocks => "\uF696";

        #endregion

        #region FASolarPanel - Js

        public static string FASolarPanel => "\uF5BA";

        #endregion

        #region FASolarSystem - Js

        public static string FASolarSystem => "\uF92F";

        #endregion

        #region FASort - Js

        /// <summary>
        /// The bare sort entries are adjacent: FASort F0DC, SortDown F0DD, SortUp F0DE.
        /// </summary>
        public static string FASort => "\uF0DC";

        #endregion

        #region FASortAlphaDown - Js

        /// <summary>
        /// Alpha, Amount and Numeric sorts pair down and up: F15D/F15E, F160/F161 and F162/F163.
        /// </summary>
        public static string FASortAlphaDown => "\uF15D";

        #endregion

        #region FASortAlphaDownAlt - Js

        /// <summary>
        /// AlphaDownAlt through SizeUpAlt fill F881 to F88F. FASortAlt sits inside the run at F883,
        /// so name order and code order match for this block.
        /// </summary>
        public static string FASortAlphaDownAlt => "\uF881";

        #endregion

        #region FASortAlphaUp - Js

        public static string FASortAlphaUp => "\uF15E";

        #endregion

        #region FASortAlphaUpAlt - Js

        public static string FASortAlphaUpAlt => "\uF882";

        #endregion

        #region FASortAlt - Js

        public static string FASortAlt => "\uF883";

        #endregion

        #region FASortAmountDown - Js

        public static string FASortAmountDown => "\uF160";

        #endregion

        #region FASortAmountDownAlt - Js

        public static string FASortAmountDownAlt => "\uF884";

        #endregion

        #region FASortAmountUp - Js

        public static string FASortAmountUp => "\uF161";

        #endregion

        #region FASortAmountUpAlt - Js

        public static string FASortAmountUpAlt => "\uF885";

        #endregion

        #region FASortCircle - Js

        /// <summary>
        /// Plain SortCircle and its Down and Up forms take F930 to F932.
        /// </summary>
        public static string FASortCircle => "\uF930";

        #endregion

        #region FASortCircleDown - Js

        public static string FASortCircleDown => "\uF931";

        #endregion

        #region FASortCircleUp - Js

        public static string FASortCircleUp => "\uF932";

        #endregion

        #region FASortDown - Js

        public static string FASortDown => "\uF0DD";

        #endregion

        #region FASortNumericDown - Js

        public static string FASortNumericDown => "\uF162";

        #endregion

        #region FASortNumericDownAlt - Js

        public static string FASortNumericDownAlt => "\uF886";

        #endregion

        #region FASortNumericUp - Js

        public static string FASortNumericUp => "\uF163";

        #endregion

        #region FASortNumericUpAlt - Js

        public static string FASortNumericUpAlt => "\uF887";

        #endregion

        #region FASortShapesDown - Js

        public static string FASortShapesDown => "\uF888";

        #endregion

        #region FASortShapesDownAlt - Js

        public static string FASortShapesDownAlt => "\uF889";

        #endregion

        #region FASortShapesUp - Js

        public static string FASortShapesUp => "\uF88A";

        #endregion

        #region FASortShapesUpAlt - Js

        public static string FASortShapesUpAlt => "\uF88B";

        #endregion

        #region FASortSizeDown - Js

        public static string FASortSizeDown => "\uF88C";

        #endregion

        #region FASortSizeDownAlt - Js

        public static string FASortSizeDownAlt => "\uF88D";

        #endregion

        #region FASortSizeUp - Js

        public static string FASortSizeUp => "\uF88E";

        #endregion

        #region FASortSizeUpAlt - Js

        public static string FASortSizeUpAlt => "\uF88F";

        #endregion

        #region FASortUp - Js

        public static string FASortUp => "\uF0DE";

        #endregion

        #region FASoup - Js

        public static string FASoup => "\uF823";

        #endregion

        #region FASpa - Js

        public static string FASpa => "\uF5BB";

        #endregion

        #region FASpaceShuttle - Js

        public static string FASpaceShuttle => "\uF197";

        #endregion

        #region FASpaceStationMoon - Js

        public static string FASpaceStationMoon => "\uF933";

        #endregion

        #region FASpaceStationMoonAlt - Js

        public static string FASpaceStationMoonAlt => "\uF934";

        #endregion

        #region FASpade - Js

        public static string FASpade => "\uF2F4";

        #endregion

        #region FASparkles - Js

        public static string FASparkles => "\uF890";

        #endregion

        #region FASpeaker - Js

        public static string FASpeaker => "\uF8DF";

        #endregion

        #region FASpeakers - Js

        public static string FASpeakers => "\uF8E0";

        #endregion

        #region FASpellCheck - Js

        public static string FASpellCheck => "\uF891";

        #endregion

        #region FASpider - Js

        public static string FASpider => "\uF717";

        #endregion

        #region FASpiderBlackWidow - Js

        public static string FASpiderBlackWidow => "\uF718";

        #endregion

        #region FASpiderWeb - Js

        public static string FASpiderWeb => "\uF719";

        #endregion

        #region FASpinner - Js

        public static string FASpinner => "\uF110";

        #endregion

        #region FASpinnerThird - Js

        public static string FASpinnerThird => "\uF3F4";

        #endregion

        #region FASplotch - Js

        public static string FASplotch => "\uF5BC";

        #endregion

        #region FASprayCan - Js

        public static string FASprayCan => "\uF5BD";

        #endregion

        #region FASprinkler - Js

        public static string FASprinkler => "\uF935";

        #endregion

        #region FASquare - Js

        public static string FASquare => "\uF0C8";

        #endregion

        #region FASquareFull - Js

        public static string FASquareFull => "\uF45C";

        #endregion

        #region FASquareRoot - Js

        public static string FASquareRoot => "\uF697";

        #endregion

        #region FASquareRootAlt - Js

        public static string FASquareRootAlt => "\uF698";

        #endregion

        #region FASquirrel - Js

        public static string FASquirrel => "\uF71A";

        #endregion

        #region FAStaff - Js

        public static string FAStaff => "\uF71B";

        #endregion

        #region FAStamp - Js

        public static string FAStamp => "\uF5BF";

        #endregion

        #region FAStar - Js

        /// <summary>
        /// FAStar is F005, StarHalf F089 and StarHalfAlt F5C0, so the half forms do not follow the
        /// full star in code.
        /// </summary>
        public static string FAStar => "\uF005";

        #endregion

        #region FAStarAndCrescent - Js

        public static string FAStarAndCrescent => "\uF699";

        #endregion

        #region FAStarChristmas - Js

        public static string FAStarChristmas => "\uF7D4";

        #endregion

        #region FAStarExclamation - Js

        public static string FAStarExclamation => "\uF2F3";

        #endregion

        #region FAStarHalf - Js

        public static string FAStarHalf => "\uF089";

        #endregion

        #region FAStarHalfAlt - Js

        public static string FAStarHalfAlt => "\uF5C0";

        #endregion

        #region FAStarOfDavid - Js

        public static string FAStarOfDavid => "\uF69A";

        #endregion

        #region FAStarOfLife - Js

        public static string FAStarOfLife => "\uF621";

        #endregion

        #region FAStarShooting - Js

        public static string FAStarShooting => "\uF936";

        #endregion

        #region FAStarfighter - Js

        public static string FAStarfighter => "\uF937";

        #endregion

        #region FAStarfighterAlt - Js

        public static string FAStarfighterAlt => "\uF938";

        #endregion

        #region FAStars - Js

        public static string FAStars => "\uF762";

        #endregion

        #region FAStarship - Js

        public static string FAStarship => "\uF939";

        #endregion

        #region FAStarshipFreighter - Js

        public static string FAStarshipFreighter => "\uF93A";

        #endregion

        #region FASteak - Js

        public static string FASteak => "\uF824";

        #endregion

        #region FASteeringWheel - Js

        public static string FASteeringWheel => "\uF622";

        #endregion

        #region FAStepBackward - Js

        public static string FAStepBackward => "\uF048";

        #endregion

        #region FAStepForward - Js

        public static string FAStepForward => "\uF051";

        #endregion

        #region FAStethoscope - Js

        public static string FAStethoscope => "\uF0F1";

        #endregion

        #region FAStickyNote - Js

        public static string FAStickyNote => "\uF249";

        #endregion

        #region FAStocking - Js

        public static string FAStocking => "\uF7D5";

        #endregion

        #region FAStomach - Js

        public static string FAStomach => "\uF623";

        #endregion

        #region FAStop - Js

        /// <summary>
        /// FAStop is F04D and StopCircle F28D.
        /// </summary>
        public static string FAStop => "\uF04D";

        #endregion

        #region FAStopCircle - Js

        public static string FAStopCircle => "\uF28D";

        #endregion

        #region FAStopwatch - Js

        public static string FAStopwatch => "\uF2F2";

        #endregion

        #region FAStore - Js

        public static string FAStore => "\uF54E";

        #endregion

        #region FAStoreAlt - Js

        public static string FAStoreAlt => "\uF54F";

        #endregion

        #region FAStream - Js

        public static string FAStream => "\uF550";

        #endregion

        #region FAStreetView - Js

        public static string FAStreetView => "\uF21D";

        #endregion

        #region FAStretcher - Js

        public static string FAStretcher => "\uF825";

        #endregion

        #region FAStrikethrough - Js

        public static string FAStrikethrough => "\uF0CC";

        #endregion

        #region FAStroopwafel - Js

        public static string FAStroopwafel => "\uF551";

        #endregion

        #region FASubscript - Js

        public static string FASubscript => "\uF12C";

        #endregion

        #region FASubway - Js

        public static string FASubway => "\uF239";

        #endregion

        #region FASuitcase - Js

        public static string FASuitcase => "\uF0F2";

        #endregion

        #region FASuitcaseRolling - Js

        public static string FASuitcaseRolling => "\uF5C1";

        #endregion

        #region FASun - Js

        /// <summary>
        /// FASun is F185. SunCloud, SunDust, SunHaze, Sunrise and Sunset take F763 to F767.
        /// FASunglasses is at F892.
        /// </summary>
        public static string FASun => "\uF185";

        #endregion

        #region FASunCloud - Js

        public static string FASunCloud => "\uF763";

        #endregion

        #region FASunDust - Js

        public static string FASunDust => "\uF764";

        #endregion

        #region FASunHaze - Js

        public static string FASunHaze => "\uF765";

        #endregion

        #region FASunglasses - Js

        public static string FASunglasses => "\uF892";

        #endregion

        #region FASunrise - Js

        public static string FASunrise => "\uF766";

        #endregion

        #region FASunset - Js

        public static string FASunset => "\uF767";

        #endregion

        #region FASuperscript - Js

        public static string FASuperscript => "\uF12B";

        #endregion

        #region FASurprise - Js

        public static string FASurprise => "\uF5C2";

        #endregion

        #region FASwatchbook - Js

        public static string FASwatchbook => "\uF5C3";

        #endregion

        #region FASwimmer - Js

        public static string FASwimmer => "\uF5C4";

        #endregion

        #region FASwimmingPool - Js

        public static string FASwimmingPool => "\uF5C5";

        #endregion

        #region FASword - Js

        public static string FASword => "\uF71C";

        #endregion

        #region FASwordLaser - Js

        public static string FASwordLaser => "\uF93B";

        #endregion

        #region FASwordLaserAlt - Js

        public static string FASwordLaserAlt => "\uF93C";

        #endregion

        #region FASwords - Js

        public static string FASwords => "\uF71D";

        #endregion

        #region FASwordsLaser - Js

        public static string FASwordsLaser => "\uF93D";

        #endregion

        #region FASynagogue - Js

        public static string FASynagogue => "\uF69B";

        #endregion

        #region FASync - Js

        /// <summary>
        /// FASync is F021 and FASyncAlt F2F1.
        /// </summary>
        public static string FASync => "\uF021";

        #endregion

        #region FASyncAlt - Js

        public static string FASyncAlt => "\uF2F1";

        #endregion

        #region FASyringe - Js

        public static string FASyringe => "\uF48E";

        #endregion

        #region FATable - Js

        public static string FATable => "\uF0CE";

        #endregion

        #region FATableTennis - Js

        public static string FATableTennis => "\uF45D";

        #endregion

        #region FATablet - Js

        /// <summary>
        /// FATablet is F10A, one below FAMobile. Alt, Android and AndroidAlt take F3FA to F3FC, and
        /// FATablets (F490) is separate.
        /// </summary>
        public static string FATablet => "\uF10A";

        #endregion

        #region FATabletAlt - Js

        public static string FATabletAlt => "\uF3FA";

        #endregion

        #region FATabletAndroid - Js

        public static string FATabletAndroid => "\uF3FB";

        #endregion

        #region FATabletAndroidAlt - Js

        public static string FATabletAndroidAlt => "\uF3FC";

        #endregion

        #region FATabletRugged - Js

        public static string FATabletRugged => "\uF48F";

        #endregion

        #region FATablets - Js

        public static string FATablets => "\uF490";

        #endregion

        #region FATachometer - Js

        public static string FATachometer => "\uF0E4";

        #endregion

        #region FATachometerAlt - Js

        public static string FATachometerAlt => "\uF3FD";

        #endregion

        #region FATachometerAltAverage - Js

        /// <summary>
        /// The ten tachometer variants fill F624 to F62D in name order, Alt set first. So each
        /// plain speed is its Alt speed plus 5; for example AltFast F625 + 5 = Fast F62A.
        /// </summary>
        public static string FATachometerAltAverage => "\uF624";

        #endregion

        #region FATachometerAltFast - Js

        public static string FATachometerAltFast => "\uF625";

        #endregion

        #region FATachometerAltFastest - Js

        public static string FATachometerAltFastest => "\uF626";

        #endregion

        #region FATachometerAltSlow - Js

        public static string FATachometerAltSlow => "\uF627";

        #endregion

        #region FATachometerAltSlowest - Js

        public static string FATachometerAltSlowest => "\uF628";

        #endregion

        #region FATachometerAverage - Js

        public static string FATachometerAverage => "\uF629";

        #endregion

        #region FATachometerFast - Js

        public static string FATachometerFast => "\uF62A";

        #endregion

        #region FATachometerFastest - Js

        public static string FATachometerFastest => "\uF62B";

        #endregion

        #region FATachometerSlow - Js

        public static string FATachometerSlow => "\uF62C";

        #endregion

        #region FATachometerSlowest - Js

        public static string FATachometerSlowest => "\uF62D";

        #endregion

        #region FATaco - Js

        public static string FATaco => "\uF826";

        #endregion

        #region FATag - Js

        public static string FATag => "\uF02B";

        #endregion

        #region FATags - Js

        public static string FATags => "\uF02C";

        #endregion

        #region FATally - Js

        public static string FATally => "\uF69C";

        #endregion

        #region FATanakh - Js

        public static string FATanakh => "\uF827";

        #endregion

        #region FATape - Js

        public static string FATape => "\uF4DB";

        #endregion

        #region FATasks - Js

        public static string FATasks => "\uF0AE";

        #endregion

        #region FATasksAlt - Js

        public static string FATasksAlt => "\uF828";

        #endregion

        #region FATaxi - Js

        public static string FATaxi => "\uF1BA";

        #endregion

        #region FATeeth - Js

        public static string FATeeth => "\uF62E";

        #endregion

        #region FATeethOpen - Js

        public static string FATeethOpen => "\uF62F";

        #endregion

        #region FATelescope - Js

        public static string FATelescope => "\uF93E";

        #endregion

        #region FATemperatureDown - Js

        /// <summary>
        /// TemperatureDown and Up are F93F and F940, while Frigid, High, Hot and Low take F768 to
        /// F76B.
        /// </summary>
        public static string FATemperatureDown => "\uF93F";

        #endregion

        #region FATemperatureFrigid - Js

        public static string FATemperatureFrigid => "\uF768";

        #endregion

        #region FATemperatureHigh - Js

        public static string FATemperatureHigh => "\uF769";

        #endregion

        #region FATemperatureHot - Js

        public static string FATemperatureHot => "\uF76A";

        #endregion

        #region FATemperatureLow - Js

        public static string FATemperatureLow => "\uF76B";

        #endregion

        #region FATemperatureUp - Js

        public static string FATemperatureUp => "\uF940";

        #endregion

        #region FATenge - Js

        public static string FATenge => "\uF7D7";

        #endregion

        #region FATennisBall - Js

        public static string FATennisBall => "\uF45E";

        #endregion

        #region FATerminal - Js

        public static string FATerminal => "\uF120";

        #endregion

        #region FAText - Js

        public static string FAText => "\uF893";

        #endregion

        #region FATextHeight - Js

        public static string FATextHeight => "\uF034";

        #endregion

        #region FATextSize - Js

        public static string FATextSize => "\uF894";

        #endregion

        #region FATextWidth - Js

        public static string FATextWidth => "\uF035";

        #endregion

        #region FATh - Js

        public static string FATh => "\uF00A";

        #endregion

        #region FAThLarge - Js

        public static string FAThLarge => "\uF009";

        #endregion
        
        #region FAThList - Js

        public static string FAThList => "\uF00B";

        #endregion

        #region FATheaterMasks - Js

        public static string FATheaterMasks => "\uF630";

        #endregion

        #region FAThermometer - Js

        /// <summary>
        /// Thermometer levels run Full F2C7, ThreeQuarters F2C8, Half F2C9, Quarter F2CA, Empty
        /// F2CB. As with the battery, code rises as the level falls. Plain FAThermometer is F491.
        /// </summary>
        public static string FAThermometer => "\uF491";

        #endregion

        #region FAThermometerEmpty - Js

        public static string FAThermometerEmpty => "\uF2CB";

        #endregion

        #region FAThermometerFull - Js

        public static string FAThermometerFull => "\uF2C7";

        #endregion

        #region FAThermometerHalf - Js

        public static string FAThermometerHalf => "\uF2C9";

        #endregion

        #region FAThermometerQuarter - Js

        public static string FAThermometerQuarter => "\uF2CA";

        #endregion

        #region FAThermometerThreeQuarters - Js

        public static string FAThermometerThreeQuarters => "\uF2C8";

        #endregion

        #region FATheta - Js

        public static string FATheta => "\uF69E";

        #endregion

        #region FAThumbsDown - Js

        public static string FAThumbsDown => "\uF165";

        #endregion

        #region FAThumbsUp - Js

        public static string FAThumbsUp => "\uF164";

        #endregion

        #region FAThumbtack - Js

        public static string FAThumbtack => "\uF08D";

        #endregion

        #region FAThunderstorm - Js

        /// <summary>
        /// The three thunderstorm entries take F76C to F76E, right after the temperature run.
        /// </summary>
        public static string FAThunderstorm => "\uF76C";

        #endregion

        #region FAThunderstormMoon - Js

        public static string FAThunderstormMoon => "\uF76D";

        #endregion

        #region FAThunderstormSun - Js

        public static string FAThunderstormSun => "\uF76E";

        #endregion

        #region FATicket - Js

        public static string FATicket => "\uF145";

        #endregion

        #region FATicketAlt - Js

        public static string FATicketAlt => "\uF3FF";

        #endregion

        #region FATilde - Js

        public static string FATilde => "\uF69F";

        #endregion

        #region FATimes - Js

        public static string FATimes => "\uF00D";

        #endregion

        #region FATimesCircle - Js

        public static string FATimesCircle => "\uF057";

        #endregion

        #region FATimesHexagon - Js

        public static string FATimesHexagon => "\uF2EE";

        #endregion

        #region FATimesOctagon - Js

        public static string FATimesOctagon => "\uF2F0";

        #endregion

        #region FATimesSquare - Js

        public static string FATimesSquare => "\uF2D3";

        #endregion

        #region FATint - Js

        public static string FATint => "\uF043";

        #endregion

        #region FATintSlash - Js

        public static string FATintSlash => "\uF5C7";

        #endregion

        #region FATire - Js

        /// <summary>
        /// FATire, Flat, PressureWarning and Rugged take F631 to F634 in name order.
        /// </summary>
        public static string FATire => "\uF631";

        #endregion

        #region FATireFlat - Js

        public static string FATireFlat => "\uF632";

        #endregion

        #region FATirePressureWarning - Js

        public static string FATirePressureWarning => "\uF633";

        #endregion

        #region FATireRugged - Js

        public static string FATireRugged => "\uF634";

        #endregion

        #region FATired - Js

        public static string FATired => "\uF5C8";

        #endregion

        #region FAToggleOff - Js

        /// <summary>
        /// ToggleOff and ToggleOn are adjacent at F204 and F205.
        /// </summary>
        public static string FAToggleOff => "\uF204";

        #endregion

        #region FAToggleOn - Js

        public static string FAToggleOn => "\uF205";

        #endregion

        #region FAToilet - Js

        public static string FAToilet => "\uF7D8";

        #endregion

        #region FAToiletPaper - Js

        public static string FAToiletPaper => "\uF71E";

        #endregion

        #region FAToiletPaperAlt - Js

        public static string FAToiletPaperAlt => "\uF71F";

        #endregion

        #region FATombstone - Js

        public static string FATombstone => "\uF720";

        #endregion

        #region FATombstoneAlt - Js

        public static string FATombstoneAlt => "\uF721";

        #endregion

        #region FAToolbox - Js

        public static string FAToolbox => "\uF552";

        #endregion

        #region FATools - Js

        public static string FATools => "\uF7D9";

        #endregion

        #region FATooth - Js

        public static string FATooth => "\uF5C9";

        #endregion

        #region FAToothbrush - Js

        public static string FAToothbrush => "\uF635";

        #endregion

        #region FATorah - Js

        public static string FATorah => "\uF6A0";

        #endregion

        #region FAToriiGate - Js

        public static string FAToriiGate => "\uF6A1";

        #endregion

        #region FATornado - Js

        public static string FATornado => "\uF76F";

        #endregion

        #region FATractor - Js

        public static string FATractor => "\uF722";

        #endregion

        #region FATrademark - Js

        public static string FATrademark => "\uF25C";

        #endregion

        #region FATrafficCone - Js

        /// <summary>
        /// TrafficCone is F636, and TrafficLight, Go, Slow and Stop follow at F637 to F63A.
        /// </summary>
        public static string FATrafficCone => "\uF636";

        #endregion

        #region FATrafficLight - Js

        public static string FATrafficLight => "\uF637";

        #endregion

        #region FATrafficLightGo - Js

        public static string FATrafficLightGo => "\uF638";

        #endregion

        #region FATrafficLightSlow - Js

        public static string FATrafficLightSlow => "\uF639";

        #endregion

        #region FATrafficLightStop - Js

        public static string FATrafficLightStop => "\uF63A";

        #endregion

        #region FATrailer - Js

        public static string FATrailer => "\uF941";

        #endregion

        #region FATrain - Js

        public static string FATrain => "\uF238";

        #endregion

        #region FATram - Js

        public static string FATram => "\uF7DA";

        #endregion

        #region FATransgender - Js

        public static string FATransgender => "\uF224";

        #endregion

        #region FATransgenderAlt - Js

        public static string FATransgenderAlt => "\uF225";

        #endregion

        #region FATransporter - Js

        /// <summary>
        /// FATransporter, Transporter1 to 3 and TransporterEmpty take F942 to F946. The numbered
        /// forms are F942 plus their number.
        /// </summary>
        public static string FATransporter => "\uF942";

        #endregion

        #region FATransporter1 - Js

        public static string FATransporter1 => "\uF943";

        #endregion

        #region FATransporter2 - Js

        public static string FATransporter2 => "\uF944";

        #endregion

        #region FATransporter3 - Js

        public static string FATransporter3 => "\uF945";

        #endregion

        #region FATransporterEmpty - Js

        public static string FATransporterEmpty => "\uF946";

        #endregion

        #region FATrash - Js

        /// <summary>
        /// FATrash is F1F8 and FATrashAlt F2ED. Restore and RestoreAlt are F829 and F82A, and Undo
        /// and UndoAlt F895 and F896.
        /// </summary>
        public static string FATrash => "\uF1F8";

        #endregion

        #region FATrashAlt - Js

        public static string FATrashAlt => "\uF2ED";

        #endregion

        #region FATrashRestore - Js

        public static string FATrashRestore => "\uF829";

        #endregion

        #region FATrashRestoreAlt - Js

        public static string FATrashRestoreAlt => "\uF82A";

        #endregion

        #region FATrashUndo - Js

        public static string FATrashUndo => "\uF895";

        #endregion

        #region FATrashUndoAlt - Js

        public static string FATrashUndoAlt => "\uF896";

        #endregion

        #region FATreasureChest - Js

        public static string FATreasureChest => "\uF723";

        #endregion

        #region FATree - Js

        public static string FATree => "\uF1BB";

        #endregion

        #region FATreeAlt - Js

        public static string FATreeAlt => "\uF400";

        #endregion

        #region FATreeChristmas - Js

        public static string FATreeChristmas => "\uF7DB";

        #endregion

        #region FATreeDecorated - Js

        public static string FATreeDecorated => "\uF7DC";

        #endregion

        #region FATreeLarge - Js

        public static string FATreeLarge => "\uF7DD";

        #endregion

        #region FATreePalm - Js

        public static string FATreePalm => "\uF82B";

        #endregion

        #region FATrees - Js

        public static string FATrees => "\uF724";

        #endregion

        #region FATriangle - Js

        public static string FATriangle => "\uF2EC";

        #endregion

        #region FATriangleMusic - Js

        public static string FATriangleMusic => "\uF8E2";

        #endregion

        #region FATrophy - Js

        public static string FATrophy => "\uF091";

        #endregion

        #region FATrophyAlt - Js

        public static string FATrophyAlt => "\uF2EB";

        #endregion

        #region FATruck - Js

        public static string FATruck => "\uF0D1";

        #endregion

        #region FATruckContainer - Js

        /// <summary>
        /// Container, Couch, Loading, Moving and Ramp take F4DC to F4E0 in name order. Plain
        /// FATruck is F0D1, and Monster and Pickup are F63B and F63C.
        /// </summary>
        public static string FATruckContainer => "\uF4DC";

        #endregion

        #region FATruckCouch - Js

        public static string FATruckCouch => "\uF4DD";

        #endregion

        #region FATruckLoading - Js

        public static string FATruckLoading => "\uF4DE";

        #endregion

        #region FATruckMonster - Js

        public static string FATruckMonster => "\uF63B";

        #endregion

        #region FATruckMoving - Js

        public static string FATruckMoving => "\uF4DF";

        #endregion

        #region FATruckPickup - Js

        public static string FATruckPickup => "\uF63C";

        #endregion

        #region FATruckPlow - Js

        public static string FATruckPlow => "\uF7DE";

        #endregion

        #region FATruckRamp - Js

        public static string FATruckRamp => "\uF4E0";

        #endregion

        #region FATrumpet - Js

        public static string FATrumpet => "\uF8E3";

        #endregion

        #region FATshirt - Js

        public static string FATshirt => "\uF553";

        #endregion

        #region FATty - Js

        public static string FATty => "\uF1E4";

        #endregion

        #region FATurkey - Js

        public static string FATurkey => "\uF725";

        #endregion

        #region FATurntable - Js

        public static string FATurntable => "\uF8E4";

        #endregion

        #region FATurtle - Js

        public static string FATurtle => "\uF726";

        #endregion
        
        #region FATv - Js

        public static string FATv => "\uF26C";

        #endregion

        #region FATvAlt - Js

        public static string FATvAlt => "\uF8E5";

        #endregion

        #region FATvMusic - Js

        public static string FATvMusic => "\uF8E6";

        #endregion

        #region FATvRetro - Js

        public static string FATvRetro => "\uF401";

        #endregion

        #region FATypewriter - Js

        public static string FATypewriter => "\uF8E7";

        #endregion
        
        #region FAUfo - Js

        public static string FAUfo => "\uF947";

        #endregion

        #region FAUfoBeam - Js

        public static string FAUfoBeam => "\uF948";

        #endregion

        #region FAUmbrella - Js

        public static string FAUmbrella => "\uF0E9";

        #endregion

        #region FAUmbrellaBeach - Js

        public static string FAUmbrellaBeach => "\uF5CA";

        #endregion

        #region FAUnderline - Js

        public static string FAUnderline => "\uF0CD";

        #endregion

        #region FAUndo - Js

        /// <summary>
        /// FAUndo is F0E2 and FAUndoAlt F2EA, the counterparts of the redo entries.
        /// </summary>
        public static string FAUndo => "\uF0E2";

        #endregion

        #region FAUndoAlt - Js

        public static string FAUndoAlt => "\uF2EA";

        #endregion

        #region FAUnicorn - Js

        public static string FAUnicorn => "\uF727";

        #endregion

        #region FAUnion - Js

        public static string FAUnion => "\uF6A2";

        #endregion

        #region FAUniversalAccess - Js

        public static string FAUniversalAccess => "\uF29A";

        #endregion

        #region FAUniversity - Js

        public static string FAUniversity => "\uF19C";

        #endregion

        #region FAUnlink - Js

        public static string FAUnlink => "\uF127";

        #endregion

        #region FAUnlock - Js

        public static string FAUnlock => "\uF09C";

        #endregion

        #region FAUnlockAlt - Js

        public static string FAUnlockAlt => "\uF13E";

        #endregion

        #region FAUpload - Js

        public static string FAUpload => "\uF093";

        #endregion

        #region FAUsbDrive - Js

        public static string FAUsbDrive => "\uF8E9";

        #endregion

        #region FAUsdCircle - Js

        public static string FAUsdCircle => "\uF2E8";

        #endregion

        #region FAUsdSquare - Js

        public static string FAUsdSquare => "\uF2E9";

        #endregion

        #region FAUser - Js

        public static string FAUser => "\uF007";

        #endregion

        #region FAUserAlien - Js

        public static string FAUserAlien => "\uF94A";

        #endregion

        #region FAUserAlt - Js

        /// <summary>
        /// UserAltSlash through UserTie fill F4FA to F508 in name order. FAUsersCog continues the
        /// run at F509. Other user entries, such as UserCircle F2BD and UserPlus F234, sit
        /// elsewhere.
        /// </summary>
        public static string FAUserAlt => "\uF406";

        #endregion

        #region FAUserAltSlash - Js

        public static string FAUserAltSlash => "\uF4FA";

        #endregion

        #region FAUserAstronaut - Js

        public static string FAUserAstronaut => "\uF4FB";

        #endregion

        #region FAUserChart - Js

        public static string FAUserChart => "\uF6A3";

        #endregion

        #region FAUserCheck - Js

        public static string FAUserCheck => "\uF4FC";

        #endregion

        #region FAUserCircle - Js

        public static string FAUserCircle => "\uF2BD";

        #endregion

        #region FAUserClock - Js

        public static string FAUserClock => "\uF4FD";

        #endregion

        #region FAUserCog - Js

        public static string FAUserCog => "\uF4FE";

        #endregion

        #region FAUserCowboy - Js

        public static string FAUserCowboy => "\uF8EA";

        #endregion

        #region FAUserCrown - Js

        public static string FAUserCrown => "\uF6A4";

        #endregion

        #region FAUserEdit - Js

        public static string FAUserEdit => "\uF4FF";

        #endregion

        #region FAUserFriends - Js

        public static string FAUserFriends => "\uF500";

        #endregion

        #region FAUserGraduate - Js

        public static string FAUserGraduate => "\uF501";

        #endregion

        #region FAUserHardHat - Js

        public static string FAUserHardHat => "\uF82C";

        #endregion

        #region FAUserHeadset - Js

        public static string FAUserHeadset => "\uF82D";

        #endregion

        #region FAUserInjured - Js

        public static string FAUserInjured => "\uF728";

        #endregion

        #region FAUserLock - Js

        public static string FAUserLock => "\uF502";

        #endregion

        #region FAUserMd - Js

        public static string FAUserMd => "\uF0F0";

        #endregion

        #region FAUserMdChat - Js

        public static string FAUserMdChat => "\uF82E";

        #endregion

        #region FAUserMinus - Js

        public static string FAUserMinus => "\uF503";

        #endregion

        #region FAUserMusic - Js

        public static string FAUserMusic => "\uF8EB";

        #endregion

        #region FAUserNinja - Js

        public static string FAUserNinja => "\uF504";

        #endregion

        #region FAUserNurse - Js

        public static string FAUserNurse => "\uF82F";

        #endregion

        #region FAUserPlus - Js

        public static string FAUserPlus => "\uF234";

        #endregion

        #region FAUserRobot - Js

        public static string FAUserRobot => "\uF94B";

        #endregion

        #region FAUserSecret - Js

        public static string FAUserSecret => "\uF21B";

        #endregion

        #region FAUserShield - Js

        public static string FAUserShield => "\uF505";

        #endregion

        #region FAUserSlash - Js

        public static string FAUserSlash => "\uF506";

        #endregion

        #region FAUserTag - Js

        public static string FAUserTag => "\uF507";

        #endregion

        #region FAUserTie - Js

        public static string FAUserTie => "\uF508";

        #endregion

        #region FAUserTimes - Js

        public static string FAUserTimes => "\uF235";

        #endregion

        #region FAUserUnlock - Js

        public static string FAUserUnlock => "\uF958";

        #endregion

        #region FAUserVisor - Js

        public static string FAUserVisor => "\uF94C";

        #endregion

        #region FAUsers - Js

        public static string FAUsers => "\uF0C0";

        #endregion
        
        #region FAUsersClass - Js

        public static string FAUsersClass => "\uF63D";

        #endregion

        #region FAUsersCog - Js

        public static string FAUsersCog => "\uF509";

        #endregion

        #region FAUsersCrown - Js

        public static string FAUsersCrown => "\uF6A5";

        #endregion

        #region FAUsersMedical - Js

        public static string FAUsersMedical => "\uF830";

        #endregion

        #region FAUtensilFork - Js

        /// <summary>
        /// Fork, Knife and Spoon take F2E3 to F2E5. UtensilsAlt (F2E6) comes before plain
        /// FAUtensils (F2E7) in code.
        /// </summary>
        public static string FAUtensilFork => "\uF2E3";

        #endregion

        #region FAUtensilKnife - Js

        public static string FAUtensilKnife => "\uF2E4";

        #endregion

        #region FAUtensilSpoon - Js

        public static string FAUtensilSpoon => "\uF2E5";

        #endregion

        #region FAUtensils - Js

        public static string FAUtensils => "\uF2E7";

        #endregion

        #region FAUtensilsAlt - Js

        public static string FAUtensilsAlt => "\uF2E6";

        #endregion

        #region FAVacuum - Js

        public static string FAVacuum => "\uF94D";

        #endregion

        #region FAVacuumRobot - Js

        public static string FAVacuumRobot => "\uF94E";

        #endregion

        #region FAValueAbsolute - Js

        public static string FAValueAbsolute => "\uF6A6";

        #endregion

        #region FAVectorSquare - Js

        public static string FAVectorSquare => "\uF5CB";

        #endregion

        #region FAVenus - Js

        public static string FAVenus => "\uF221";

        #endregion

        #region FAVenusDouble - Js

        public static string FAVenusDouble => "\uF226";

        #endregion

        #region FAVenusMars - Js

        public static string FAVenusMars => "\uF228";

        #endregion

        #region FAVhs - Js

        public static string FAVhs => "\uF8EC";

        #endregion

        #region FAVial - Js

        public static string FAVial => "\uF492";

        #endregion

        #region FAVials - Js

        public static string FAVials => "\uF493";

        #endregion

        #region FAVideo - Js

        public static string FAVideo => "\uF03D";

        #endregion

        #region FAVideoPlus - Js

        public static string FAVideoPlus => "\uF4E1";

        #endregion

        #region FAVideoSlash - Js

        public static string FAVideoSlash => "\uF4E2";

        #endregion

        #region FAVihara - Js

        public static string FAVihara => "\uF6A7";

        #endregion
        
        #region FAViolin - Js

        public static string FAViolin => "\uF8ED";

        #endregion

        #region FAVoicemail - Js

        public static string FAVoicemail => "\uF897";

        #endregion

        #region FAVolcano - Js

        public static string FAVolcano => "\uF770";

        #endregion

        #region FAVolleyballBall - Js

        public static string FAVolleyballBall => "\uF45F";

        #endregion

        #region FAVolume - Js

        /// <summary>
        /// The volume entries use F026 (Off), F027 (Down) and F028 (Up). FAVolume, Mute and Slash
        /// have codes apart from those.
        /// </summary>
        public static string FAVolume => "\uF6A8";

        #endregion

        #region FAVolumeDown - Js

        public static string FAVolumeDown => "\uF027";

        #endregion

        #region FAVolumeMute - Js

        public static string FAVolumeMute => "\uF6A9";

        #endregion

        #region FAVolumeOff - Js

        public static string FAVolumeOff => "\uF026";

        #endregion

        #region FAVolumeSlash - Js

        public static string FAVolumeSlash => "\uF2E2";

        #endregion

        #region FAVolumeUp - Js

        public static string FAVolumeUp => "\uF028";

        #endregion

        #region FAVoteNay - Js

        public static string FAVoteNay => "\uF771";

        #endregion

        #region FAVoteYea - Js

        public static string FAVoteYea => "\uF772";

        #endregion

        #region FAVrCardboard - Js

        public static string FAVrCardboard => "\uF729";

        #endregion

        #region FAWagonCovered - Js

        public static string FAWagonCovered => "\uF8EE";

        #endregion

        #region FAWalker - Js

        public static string FAWalker => "\uF831";

        #endregion

        #region FAWalkieTalkie - Js

        public static string FAWalkieTalkie => "\uF8EF";

        #endregion

        #region FAWalking - Js

        public static string FAWalking => "\uF554";

        #endregion

        #region FAWallet - Js

        public static string FAWallet => "\uF555";

        #endregion

        #region FAWand - Js

        public static string FAWand => "\uF72A";

        #endregion

        #region FAWandMagic - Js

        public static string FAWandMagic => "\uF72B";

        #endregion

        #region FAWarehouse - Js

        public static string FAWarehouse => "\uF494";

        #endregion

        #region FAWarehouseAlt - Js

        public static string FAWarehouseAlt => "\uF495";

        #endregion

        #region FAWasher - Js

        public static string FAWasher => "\uF898";

        #endregion

        #region FAWatch - Js

        public static string FAWatch => "\uF2E1";

        #endregion

        #region FAWatchCalculator - Js

        public static string FAWatchCalculator => "\uF8F0";

        #endregion

        #region FAWatchFitness - Js

        public static string FAWatchFitness => "\uF63E";

        #endregion

        #region FAWater - Js

        public static string FAWater => "\uF773";

        #endregion

        #region FAWaterLower - Js

        public static string FAWaterLower => "\uF774";

        #endregion

        #region FAWaterRise - Js

        public static string FAWaterRise => "\uF775";

        #endregion

        #region FAWaveSine - Js

        /// <summary>
        /// Sine and Triangle waves are F899 and F89A, while WaveSquare is F83E.
        /// </summary>
        public static string FAWaveSine => "\uF899";

        #endregion

        #region FAWaveSquare - Js

        public static string FAWaveSquare => "\uF83E";

        #endregion

        #region FAWaveTriangle - Js

        public static string FAWaveTriangle => "\uF89A";

        #endregion

        #region FAWaveform - Js

        public static string FAWaveform => "\uF8F1";

        #endregion

        #region FAWaveformPath - Js

        public static string FAWaveformPath => "\uF8F2";

        #endregion

        #region FAWebcam - Js

        public static string FAWebcam => "\uF832";

        #endregion

        #region FAWebcamSlash - Js

        public static string FAWebcamSlash => "\uF833";

        #endregion

        #region FAWeight - Js

        public static string FAWeight => "\uF496";

        #endregion

        #region FAWeightHanging - Js

        public static string FAWeightHanging => "\uF5CD";

        #endregion

        #region FAWhale - Js

        public static string FAWhale => "\uF72C";

        #endregion

        #region FAWheat - Js

        public static string FAWheat => "\uF72D";

        #endregion

        #region FAWheelchair - Js

        public static string FAWheelchair => "\uF193";

        #endregion

        #region FAWhistle - Js

        public static string FAWhistle => "\uF460";

        #endregion

        #region FAWifi - Js

        /// <summary>
        /// FAWifi is F1EB. Wifi1, Wifi2 and WifiSlash take F6AA to F6AC.
        /// </summary>
        public static string FAWifi => "\uF1EB";

        #endregion

        #region FAWifi1 - Js

        public static string FAWifi1 => "\uF6AA";

        #endregion

        #region FAWifi2 - Js

        public static string FAWifi2 => "\uF6AB";

        #endregion

        #region FAWifiSlash - Js

        public static string FAWifiSlash => "\uF6AC";

        #endregion

        #region FAWind - Js

        public static string FAWind => "\uF72E";

        #endregion

        #region FAWindTurbine - Js

        public static string FAWindTurbine => "\uF89B";

        #endregion

        #region FAWindWarning - Js

        public static string FAWindWarning => "\uF776";

        #endregion

        #region FAWindow - Js

        /// <summary>
        /// FAWindow, Alt and Close take F40E to F410. Maximize, Minimize and Restore take F2D0 to
        /// F2D2, and Frame and FrameOpen F94F and F950.
        /// </summary>
        public static string FAWindow => "\uF40E";

        #endregion

        #region FAWindowAlt - Js

        public static string FAWindowAlt => "\uF40F";

        #endregion

        #region FAWindowClose - Js

        public static string FAWindowClose => "\uF410";

        #endregion

        #region FAWindowFrame - Js

        public static string FAWindowFrame => "\uF94F";

        #endregion

        #region FAWindowFrameOpen - Js

        public static string FAWindowFrameOpen => "\uF950";

        #endregion

        #region FAWindowMaximize - Js

        public static string FAWindowMaximize => "\uF2D0";

        #endregion

        #region FAWindowMinimize - Js

        public static string FAWindowMinimize => "\uF2D1";

        #endregion

        #region FAWindowRestore - Js

        public static string FAWindowRestore => "\uF2D2";

        #endregion

        #region FAWindsock - Js

        public static string FAWindsock => "\uF777";

        #endregion

        #region FAWineBottle - Js

        public static string FAWineBottle => "\uF72F";

        #endregion

        #region FAWineGlass - Js

        public static string FAWineGlass => "\uF4E3";

        #endregion

        #region FAWineGlassAlt - Js

        public static string FAWineGlassAlt => "\uF5CE";

        #endregion

        #region FAWonSign - Js

        public static string FAWonSign => "\uF159";

        #endregion

        #region FAWreath - Js

        public static string FAWreath => "\uF7E2";

        #endregion

        #region FAWrench - Js

        public static string FAWrench => "\uF0AD";

        #endregion

        #region FAXRay - Js

        public static string FAXRay => "\uF497";

        #endregion

        #region FAYenSign - Js

        public static string FAYenSign => "\uF157";

        #endregion

        #region FAYinYang - Js

        public static string FAYinYang => "\uF6AD";

        #endregion

        #region FAFacebookSquare - Js

        /// <summary>
        /// FAFacebookSquare comes after the Y entries and is the last member inside the Regular
        /// region.
        /// </summary>
        public static string FAFacebookSquare => "\uF082";

        #endregion


        #endregion
    }
}

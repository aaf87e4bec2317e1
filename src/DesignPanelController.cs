/*
 * Sets the text of a large panel of TextMeshPro labels and several button tooltips to one of two
 * variants, picked by a single integer read from disk. Each label has its own two-entry string
 * list, filled from BarKeys.StringTable when the component is created. Start opens a binary file
 * under Application.persistentDataPath and deserializes an int array through IntArrayBinder. It
 * keeps the array's first element in i and then calls RefreshLabels. RefreshLabels writes entry i
 * of every list into its label or tooltip, so i must be 0 or 1 and every referenced field must be
 * assigned.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Unity component whose public label and button fields are filled through the Inspector. The
/// component holds no references to other scene objects beyond those fields. The only runtime state
/// is the index i. The many lists are built once per instance and only read afterwards, so the
/// displayed text changes only when RefreshLabels runs.
/// </summary>
public class DesignPanelController : MonoBehaviour
{
    /// <summary>
    /// Selects the variant for every label: 0 picks the first entry of each list and 1 picks the
    /// second. Start is the only place that writes it, copying the first element of the
    /// deserialized array. Before Start runs it holds the default 0, so a call to RefreshLabels
    /// made earlier would show the first variant.
    /// </summary>
    private int i;

    /// <summary>
    /// Every TextMeshProUGUI field from here down is written only by RefreshLabels, each from the
    /// list of matching or near-matching name. A field left unassigned in the Inspector makes
    /// RefreshLabels throw NullReferenceException on its line, and every label after it in that
    /// method keeps its previous text.
    /// </summary>
    public TextMeshProUGUI OpenFile;
    public TextMeshProUGUI SaveFile;
    public TextMeshProUGUI InputFileName;
    public TextMeshProUGUI SaveInfo;
    public TextMeshProUGUI Concrete;
    public TextMeshProUGUI Zcoord;
    public TextMeshProUGUI Shirina;
    public TextMeshProUGUI Dlina;
    public TextMeshProUGUI Height;
    public TextMeshProUGUI thiknes;
    public TextMeshProUGUI AngleRotation;
    public TextMeshProUGUI ClassConcrete;
    public TextMeshProUGUI Reinforcement;
    public TextMeshProUGUI ArmON;
    public TextMeshProUGUI Optimisation;
    public TextMeshProUGUI NumRebarX;
    public TextMeshProUGUI DiamRebarX;
    public TextMeshProUGUI TransverseArm;
    public TextMeshProUGUI DiamTransverseArm;
    public TextMeshProUGUI StepTransArm;
    public TextMeshProUGUI KlassArm;
    public TextMeshProUGUI Apply;
    public TextMeshProUGUI Info;
    public TextMeshProUGUI SolverParam;
    public TextMeshProUGUI VerticalForce;
    public TextMeshProUGUI BendinMoment;
    public TextMeshProUGUI shearForce;
    public TextMeshProUGUI ConcreteKoef;
    public TextMeshProUGUI MaxProcArm;
    public TextMeshProUGUI MinProcArm;
    public TextMeshProUGUI KoefConcretJob;
    public TextMeshProUGUI MaxNumIter;
    public TextMeshProUGUI AccuraceSolver;
    public TextMeshProUGUI Excenter;
    /// <summary>
    /// The 'С' in this identifier is not a Latin C. The list field and the RefreshLabels assignment
    /// use the same character, so the name has to be copied as it stands rather than retyped when
    /// it is referenced elsewhere.
    /// </summary>
    public TextMeshProUGUI PunchingСalculation;
    public TextMeshProUGUI NumLevel;
    public TextMeshProUGUI PlateThiknes;
    public TextMeshProUGUI ConcretPlateClass;
    public TextMeshProUGUI ArmPunching;
    public TextMeshProUGUI CheckSection;
    public TextMeshProUGUI SelectSection;
    public TextMeshProUGUI SelectAllSection;
    public TextMeshProUGUI SelectOnlyArm;
    public TextMeshProUGUI ConcretSetings;
    public TextMeshProUGUI SpecifyNodes;
    public TextMeshProUGUI EnterComplete;
    public TextMeshProUGUI SlabThiknes;
    public TextMeshProUGUI ConcretSetingsWall;
    public TextMeshProUGUI SpecifyNodesWall;
    public TextMeshProUGUI PressEnter;
    public TextMeshProUGUI WallThiknes;
    public TextMeshProUGUI HeightWall;
    public TextMeshProUGUI ConcreteClass;
    public TextMeshProUGUI Nload;
    public TextMeshProUGUI REinforceName;
    public TextMeshProUGUI Reinforce;
    public TextMeshProUGUI OptimisationArm;
    public TextMeshProUGUI ProtectedLayer;
    public TextMeshProUGUI VerticalNumRebar;
    public TextMeshProUGUI DiamRebarV;
    public TextMeshProUGUI HorizontalNumRebar;
    public TextMeshProUGUI DiamRebarH;
    public TextMeshProUGUI ArmClassWall;
    public TextMeshProUGUI SelectArm;
    public TextMeshProUGUI ApplyWall;
    public TextMeshProUGUI LoadWall;
    public TextMeshProUGUI ArmReinArea;
    public TextMeshProUGUI OptimisatiomArea;
    public TextMeshProUGUI ProtectOnTop;
    public TextMeshProUGUI ProtectOnBottom;
    public TextMeshProUGUI ProtectOnSide;
    public TextMeshProUGUI TopDiamAlongX;
    public TextMeshProUGUI TopStepAlongX;
    public TextMeshProUGUI TopDiamAlongY;
    public TextMeshProUGUI TopStepAlongY;
    public TextMeshProUGUI bottomDiamAlongX;
    public TextMeshProUGUI bottomStepAlongX;
    public TextMeshProUGUI bottomDiamAlongY;
    public TextMeshProUGUI bottomStepAlongY;
    public TextMeshProUGUI GeneralSeting;
    public TextMeshProUGUI SideA;
    public TextMeshProUGUI SideB;
    public TextMeshProUGUI ImersDepth;
    public TextMeshProUGUI PrelimaryPitch;
    public TextMeshProUGUI MinDis;
    public TextMeshProUGUI AdditionalSetings;
    public TextMeshProUGUI IterNum;
    public TextMeshProUGUI NumPipeFromMaxN;
    public TextMeshProUGUI MaxDeviation;
    public TextMeshProUGUI CostOneMetr;
    public TextMeshProUGUI CostOfWork;
    public TextMeshProUGUI LoaDOfFloor;
    public TextMeshProUGUI FlorHeight;
    public TextMeshProUGUI NumberOfFloors;
    public TextMeshProUGUI ZoneMaximumLoads;
    public TextMeshProUGUI SpecifyLoads;
    public TextMeshProUGUI PressEnterPipe;
    public TextMeshProUGUI MaxLoadOnPipe;
    public TextMeshProUGUI ClearModel;
    public TextMeshProUGUI Coast;
    public TextMeshProUGUI NumIterSolver;
    public TextMeshProUGUI NumPiles;
    public TextMeshProUGUI MinloadPile;
    public TextMeshProUGUI MaxLoadOnPile;
    public TextMeshProUGUI SummaryLoad;
    public TextMeshProUGUI StartTopology;
    public TextMeshProUGUI Lv3;
    public TextMeshProUGUI Lv2;
    public TextMeshProUGUI Lv1;
    public TextMeshProUGUI Found;
    public TextMeshProUGUI close1;
    public TextMeshProUGUI NameOsi;
    public TextMeshProUGUI ENter;
    public TextMeshProUGUI PlaceAxis;
    public TextMeshProUGUI Name;
    public TextMeshProUGUI Dimen;
    public TextMeshProUGUI DimenClear;
    public TextMeshProUGUI ImportDXFunderlay;
    public TextMeshProUGUI DownloadDXF;
    public TextMeshProUGUI RemoveDXF;
    public TextMeshProUGUI ExportIFC1;
    public TextMeshProUGUI ExportIFC2;
    public TextMeshProUGUI ExportGeometry;
    public TextMeshProUGUI EntarName;
    public TextMeshProUGUI DXFexport;
    public TextMeshProUGUI OnlyOneFloor;
    public TextMeshProUGUI Attention;
    public TextMeshProUGUI PylonsColomn;
    public TextMeshProUGUI Walls;
    public TextMeshProUGUI Floors;
    public TextMeshProUGUI importPNG;
    public TextMeshProUGUI LoadPNG;
    public TextMeshProUGUI UnLoadPNG;
    public TextMeshProUGUI GenSetings;
    public TextMeshProUGUI LoadOnFloor;
    public TextMeshProUGUI LiveLoad;
    public TextMeshProUGUI KoefLive;
    public TextMeshProUGUI DeadLoad;
    public TextMeshProUGUI KoefDead;
    public TextMeshProUGUI NumLevels;
    public TextMeshProUGUI SizeFE;
    /// <summary>
    /// This field differs only in letter case from the sizeFE field further down. C# treats them as
    /// separate members, and they are fed from different lists (SizeFElist and sizeFEList) that
    /// share only their first entry.
    /// </summary>
    public TextMeshProUGUI InfoAboutLoad;
    public TextMeshProUGUI SmoothPeaks;
    public TextMeshProUGUI OptimisationRein;
    public TextMeshProUGUI ConcSetings;
    public TextMeshProUGUI ConcreteClassVert;
    public TextMeshProUGUI ConcreteClassHoriz;
    public TextMeshProUGUI ReinSettings;
    public TextMeshProUGUI DiameterBackground;
    public TextMeshProUGUI PitchBackgroundRein;
    public TextMeshProUGUI ReinforceClass;
    public TextMeshProUGUI DistanceToCenter;
    public TextMeshProUGUI MazximumReinProcent;
    public TextMeshProUGUI CrackOpening;
    public TextMeshProUGUI KoefReserve;
    public TextMeshProUGUI CrackDiameter;
    public TextMeshProUGUI MinDiamPylon;
    public TextMeshProUGUI MinDiamWallsVert;
    public TextMeshProUGUI MinDiamWallsHor;
    public TextMeshProUGUI Info2;
    public TextMeshProUGUI CreateDataSet;
    public TextMeshProUGUI CreateData;
    public TextMeshProUGUI ClearData;
    public TextMeshProUGUI SolveTime;
    public TextMeshProUGUI StartSolve;
    public TextMeshProUGUI FEMnetSetings;
    public TextMeshProUGUI SizeFE1;
    public TextMeshProUGUI NumLevels1;
    public TextMeshProUGUI LoadOnFloor1;
    public TextMeshProUGUI LiveLoad1;
    public TextMeshProUGUI KoefLive1;
    public TextMeshProUGUI DeadLoad1;
    public TextMeshProUGUI KoefDead1;
    public TextMeshProUGUI Info3;
    public TextMeshProUGUI CreateResults;
    public TextMeshProUGUI EnterNameFile;
    public TextMeshProUGUI ChoiseResults;
    public TextMeshProUGUI ClearResults;
    public TextMeshProUGUI ScaleCoef;
    public TextMeshProUGUI RunLolverFEMnet;
    public TextMeshProUGUI Info4;
    public TextMeshProUGUI CSM;
    public TextMeshProUGUI ChoiseDir;
    public TextMeshProUGUI Epylons;
    public TextMeshProUGUI MidlPa;
    public TextMeshProUGUI Kaero;
    public TextMeshProUGUI FirstNu;
    public TextMeshProUGUI XZdisp;
    public TextMeshProUGUI Acceleration;
    /// <summary>
    /// AuxiliaryLabel176 through AuxiliaryLabel210, and AuxiliaryLabel211 below, are paired by
    /// number with L176List through L211List. Keep the numbers aligned when adding or removing one,
    /// because RefreshLabels pairs them by hand.
    /// </summary>
    public TextMeshProUGUI AuxiliaryLabel176;
    public TextMeshProUGUI AuxiliaryLabel177;
    public TextMeshProUGUI AuxiliaryLabel178;
    public TextMeshProUGUI AuxiliaryLabel179;
    public TextMeshProUGUI AuxiliaryLabel180;
    public TextMeshProUGUI AuxiliaryLabel181;
    public TextMeshProUGUI AuxiliaryLabel182;
    public TextMeshProUGUI AuxiliaryLabel183;
    public TextMeshProUGUI AuxiliaryLabel184;
    public TextMeshProUGUI AuxiliaryLabel185;
    public TextMeshProUGUI AuxiliaryLabel186;
    public TextMeshProUGUI AuxiliaryLabel187;
    public TextMeshProUGUI AuxiliaryLabel188;
    public TextMeshProUGUI AuxiliaryLabel189;
    public TextMeshProUGUI AuxiliaryLabel190;
    public TextMeshProUGUI AuxiliaryLabel191;
    public TextMeshProUGUI AuxiliaryLabel192;
    public TextMeshProUGUI AuxiliaryLabel193;
    public TextMeshProUGUI AuxiliaryLabel194;
    public TextMeshProUGUI AuxiliaryLabel195;
    public TextMeshProUGUI AuxiliaryLabel196;
    public TextMeshProUGUI AuxiliaryLabel197;
    public TextMeshProUGUI AuxiliaryLabel198;
    public TextMeshProUGUI AuxiliaryLabel199;
    public TextMeshProUGUI AuxiliaryLabel200;
    public TextMeshProUGUI AuxiliaryLabel201;
    public TextMeshProUGUI AuxiliaryLabel202;
    public TextMeshProUGUI AuxiliaryLabel203;
    public TextMeshProUGUI AuxiliaryLabel204;
    public TextMeshProUGUI AuxiliaryLabel205;
    public TextMeshProUGUI AuxiliaryLabel206;
    public TextMeshProUGUI AuxiliaryLabel207;
    public TextMeshProUGUI AuxiliaryLabel208;
    public TextMeshProUGUI AuxiliaryLabel209;
    public TextMeshProUGUI AuxiliaryLabel210;
    /// <summary>
    /// Declared between AuxiliaryLabel210 and AuxiliaryLabel211, but it takes its text from
    /// SysOptionList, not from a numbered list.
    /// </summary>
    public TextMeshProUGUI SysOption;
    public TextMeshProUGUI AuxiliaryLabel211;
    /// <summary>
    /// ParameterItem1 through ParameterItem13 take their text from SPP1List through SPP13List, in
    /// the same numeric order.
    /// </summary>
    public TextMeshProUGUI ParameterItem1;
    public TextMeshProUGUI ParameterItem2;
    public TextMeshProUGUI ParameterItem3;
    public TextMeshProUGUI ParameterItem4;
    public TextMeshProUGUI ParameterItem5;
    public TextMeshProUGUI ParameterItem6;
    public TextMeshProUGUI ParameterItem7;
    public TextMeshProUGUI ParameterItem8;
    public TextMeshProUGUI ParameterItem9;
    public TextMeshProUGUI ParameterItem10;
    public TextMeshProUGUI ParameterItem11;
    public TextMeshProUGUI ParameterItem12;
    public TextMeshProUGUI ParameterItem13;
    /// <summary>
    /// Filled from GAPtext, which does not follow the "List" suffix the other lists use.
    /// </summary>
    public TextMeshProUGUI GAP;
    /// <summary>
    /// These buttons are not given text directly. RefreshLabels looks up a TooltipHandler component
    /// on each one and writes its tooltipText. Each assigned button therefore needs that component
    /// attached, or GetComponent returns null and the assignment throws.
    /// </summary>
    public Button TooltipButton1;
    public Button TooltipButton2;
    public Button TooltipButton3;
    public Button TooltipButton4;
    public Button TooltipButton5;
    public Button TooltipButton6;
    public Button TooltipButton7;
    public Button TooltipButton8;
    public Button TooltipButton9;
    public Button TooltipButton10;
    public Button TooltipButton11;
    public Button TooltipButton12;
    public Button TooltipButton13;
    /// <summary>
    /// SCnamePanel through Info2SSN are the last text fields that RefreshLabels fills before it
    /// moves on to the tooltip buttons.
    /// </summary>
    public TextMeshProUGUI SCnamePanel;
    /// <summary>
    /// Lower-case twin of SizeFE. It is set from sizeFEList, whose second entry matches
    /// SizeFEsoilList rather than SizeFElist.
    /// </summary>
    public TextMeshProUGUI sizeFE;
    public TextMeshProUGUI LoadOnPlane;
    public TextMeshProUGUI VremenN;
    public TextMeshProUGUI KoefVremenN;
    public TextMeshProUGUI PostN;
    public TextMeshProUGUI KoefPostN;
    public TextMeshProUGUI Discription;
    public TextMeshProUGUI accuration;
    public TextMeshProUGUI BetonOption;
    public TextMeshProUGUI KlassVert;
    public TextMeshProUGUI KlassHor;
    public TextMeshProUGUI ArmOption;
    public TextMeshProUGUI DiamCrack;
    public TextMeshProUGUI ClassArm;
    public TextMeshProUGUI DimenForArm;
    public TextMeshProUGUI MaxProc;
    public TextMeshProUGUI CrackB;
    public TextMeshProUGUI KoefZapas;
    public TextMeshProUGUI DiamFonArm;
    public TextMeshProUGUI ShagFonArm;
    public TextMeshProUGUI MinDiamVert;
    public TextMeshProUGUI MinDiamHor;
    public TextMeshProUGUI FonArm;
    public TextMeshProUGUI ObrezatArm;
    public TextMeshProUGUI VerhArmX;
    public TextMeshProUGUI VerhArmY;
    public TextMeshProUGUI NizArmX;
    public TextMeshProUGUI NizArmY;
    public TextMeshProUGUI ShirinaZoni;
    public TextMeshProUGUI ShagDopArm;
    public TextMeshProUGUI Optimazacia;
    public TextMeshProUGUI ClearCmartCity;
    public TextMeshProUGUI StartAnalyzis;
    public TextMeshProUGUI Options;
    public TextMeshProUGUI SizeFEsoil;
    public TextMeshProUGUI InfoSSN;
    public TextMeshProUGUI ClearSSN;
    public TextMeshProUGUI StartSSN;
    public TextMeshProUGUI Info2SSN;

    /// <summary>
    /// Every list field has exactly two entries, and each entry is the return value of a
    /// BarKeys.StringTable call. The calls run during field initialization, when Unity constructs
    /// the component and before Awake or Start. The strings are fixed from then on, and each
    /// instance of this component builds its own copies.
    /// </summary>
    List<String> SaveFIleList = new List<String>
    {
        BarKeys.StringTable.buk(),
        BarKeys.StringTable.bul()

    };

    /// <summary>
    /// Each of these lists is read only at index i. A third entry added to one list would never be
    /// shown unless i could reach 2, and that would then require every other list to have a third
    /// entry as well.
    /// </summary>
    List<String> OpenFIleList = new List<String>
    {
        BarKeys.StringTable.bum(),
        BarKeys.StringTable.bun()
    };

    /// <summary>
    /// The second entry of this list comes from the same StringTable call as the second entry of
    /// EntarNameList and EnterNameFileList. A change to that call therefore affects all three
    /// labels.
    /// </summary>
    List<String> InputFileNameList = new List<String>
    {
        BarKeys.StringTable.buo(),
        BarKeys.StringTable.bup()
    };

    List<String> SaveFileInfo = new List<String>
    {
        BarKeys.StringTable.buq(),
        BarKeys.StringTable.bur()
    };

    List<String> ConcreteList = new List<String>
    {
        BarKeys.StringTable.bus(),
        BarKeys.StringTable.but()
    };

    List<String> ZcoordList = new List<String>
    {
        BarKeys.StringTable.buu(),
        BarKeys.StringTable.buv()
    };

    List<String> ShirinaList = new List<String>
    {
        BarKeys.StringTable.buw(),
        BarKeys.StringTable.bux()
    };

    List<String> DlinaList = new List<String>
    {
        BarKeys.StringTable.buy(),
        BarKeys.StringTable.buz()
    };

    /// <summary>
    /// Each list is matched to the label of the same name minus the "List" suffix. The pairing
    /// exists only in RefreshLabels, not through reflection, so renaming a list means renaming it
    /// there too.
    /// </summary>
    List<String> HeightList = new List<String>
    {
        BarKeys.StringTable.bva(), 
        BarKeys.StringTable.bvb()
    };

    /// <summary>
    /// ProtectedLayerList is built from the same pair of StringTable calls as this list, so the
    /// thiknes and ProtectedLayer labels always show identical text.
    /// </summary>
    List<String> thiknesList = new List<String>
    {
        BarKeys.StringTable.bvc(),
        BarKeys.StringTable.bvd()
    };

    List<String> AngleRotationList = new List<String>
    {
        BarKeys.StringTable.bve(),
        BarKeys.StringTable.bvf()
    };

    List<String> ClassConcreteList = new List<String>
    {
        BarKeys.StringTable.bvg(),
        BarKeys.StringTable.bvh()
    };

    List<String> ReinforcementList = new List<String>
    {
        BarKeys.StringTable.bvi(),
        BarKeys.StringTable.bvj()
    };

    /// <summary>
    /// Built from the same pair as ReinforcementList. REinforceNameList, ReinforceList and
    /// ArmReinAreaList repeat that pair too, so all five labels share one pair of strings.
    /// </summary>
    List<String> ArmONList = new List<String>
    {
        BarKeys.StringTable.bvi(),
        BarKeys.StringTable.bvj()
    };

    /// <summary>
    /// OptimisationArmList and OptimisatiomAreaList reuse this pair.
    /// </summary>
    List<String> OptimisationList = new List<String>
    {
        BarKeys.StringTable.bvk(),
        BarKeys.StringTable.bvl()
    };

    List<String> NumRebarXList = new List<String>
    {
        BarKeys.StringTable.bvm(),
        BarKeys.StringTable.bvn()
    };

    /// <summary>
    /// DiamRebarVList and DiamRebarHList reuse this pair, so all three diameter labels read the
    /// same strings.
    /// </summary>
    List<String> DiamRebarXList = new List<String>
    {
        BarKeys.StringTable.bvo(),
        BarKeys.StringTable.bvp()
    };

    List<String> TransverseArmList = new List<String>
    {
        BarKeys.StringTable.bvq(),
        BarKeys.StringTable.bvr()
    };

    List<String> DiamTransverseArmList = new List<String>
    {
        BarKeys.StringTable.bvs(),
        BarKeys.StringTable.bvt()
    };

    List<String> StepTransArmList = new List<String>
    {
        BarKeys.StringTable.bvu(),
        BarKeys.StringTable.bvv()
    };

    /// <summary>
    /// Its second entry is shared with ArmClassWallList, ReinforceClassList and ClassArmList, whose
    /// first entries come from a different call.
    /// </summary>
    List<String> KlassArmList = new List<String>
    {
        BarKeys.StringTable.bvw(),
        BarKeys.StringTable.bvx()
    };

    /// <summary>
    /// ApplyWallList reuses this pair.
    /// </summary>
    List<String> ApplyList = new List<String>
    {
        BarKeys.StringTable.bvy(),
        BarKeys.StringTable.bvz()
    };

    List<String> InfoList = new List<String>
    {
        BarKeys.StringTable.bwa(),
        BarKeys.StringTable.bwb()
    };

    List<String> SolverParamList = new List<String>
    {
        BarKeys.StringTable.bwc(),
        BarKeys.StringTable.bwd()
    };

    List<String> VerticalForceList = new List<String>
    {
        BarKeys.StringTable.bwe(),
        BarKeys.StringTable.bwf()
    };

    List<String> BendinMomentList = new List<String>
    {
        BarKeys.StringTable.bwg(),
        BarKeys.StringTable.bwh()
    };

    List<String> shearForceList = new List<String>
    {
        BarKeys.StringTable.bwi(),
        BarKeys.StringTable.bwj()
    };

    List<String> ConcreteKoefList = new List<String>
    {
        BarKeys.StringTable.bwk(),
        BarKeys.StringTable.bwl()
    };

    List<String> MaxProcArmList = new List<String>
    {
        BarKeys.StringTable.bwm(),
        BarKeys.StringTable.bwn()
    };

    List<String> MinProcArmList = new List<String>
    {
        BarKeys.StringTable.bwo(),
        BarKeys.StringTable.bwp()
    };

    List<String> KoefConcretJobList = new List<String>
    {
        BarKeys.StringTable.bwq(),
        BarKeys.StringTable.bwr()
    };

    List<String> MaxNumIterList = new List<String>
    {
        BarKeys.StringTable.bws(),
        BarKeys.StringTable.bwt()
    };

    List<String> AccuraceSolverList = new List<String>
    {
        BarKeys.StringTable.bwu(),
        BarKeys.StringTable.bwv()
    };

    List<String> ExcenterList = new List<String>
    {
        BarKeys.StringTable.bww(),
        BarKeys.StringTable.bwx()
    };

    List<String> PunchingСalculationList = new List<String>
    {
        BarKeys.StringTable.bwy(),
        BarKeys.StringTable.bwz()
    };

    List<String> NumLevelList = new List<String>
    {
        BarKeys.StringTable.bxa(),
        BarKeys.StringTable.bxb()
    };

    List<String> PlateThiknesList = new List<String>
    {
        BarKeys.StringTable.bxc(),
        BarKeys.StringTable.bxd()
    };

    List<String> ConcretPlateClassList = new List<String>
    {
        BarKeys.StringTable.bxe(),
        BarKeys.StringTable.bxf()
    };

    List<String> ArmPunchingList = new List<String>
    {
        BarKeys.StringTable.bxg(),
        BarKeys.StringTable.bxh()
    };

    List<String> CheckSectionList = new List<String>
    {
        BarKeys.StringTable.bxi(),
        BarKeys.StringTable.bxj()
    };

    List<String> SelectSectionList = new List<String>
    {
        BarKeys.StringTable.bxk(),
        BarKeys.StringTable.bxl()
    };

    List<String> SelectAllSectionList = new List<String>
    {
        BarKeys.StringTable.bxm(),
        BarKeys.StringTable.bxn()
    };

    List<String> SelectOnlyArmList = new List<String>
    {
        BarKeys.StringTable.bxo(),
        BarKeys.StringTable.bxp()
    };

    List<String> ConcretSetingsList = new List<String>
    {
        BarKeys.StringTable.bxq(),
        BarKeys.StringTable.bxr()
    };

    /// <summary>
    /// SpecifyNodesWallList and SpecifyLoadsList reuse this pair.
    /// </summary>
    List<String> SpecifyNodesList = new List<String>
    {
        BarKeys.StringTable.bxs(),
        BarKeys.StringTable.bxt()
    };

    /// <summary>
    /// PressEnterList and PressEnterPipeList reuse this pair.
    /// </summary>
    List<String> EnterCompleteList = new List<String>
    {
        BarKeys.StringTable.bxu(),
        BarKeys.StringTable.bxv()
    };

    List<String> SlabThiknesList = new List<String>
    {
        BarKeys.StringTable.bxw(),
        BarKeys.StringTable.bxx()
    };

    /// <summary>
    /// Declared after SlabThiknesList, and RefreshLabels likewise sets LoadWall right after
    /// SlabThiknes and before the wall settings labels.
    /// </summary>
    List<String> LoadWallList = new List<String>
    {
        BarKeys.StringTable.bxy(),
        BarKeys.StringTable.bxz()
    };

    /// <summary>
    /// Same pair as ConcretSetingsList.
    /// </summary>
    List<String> ConcretSetingsWallList = new List<String>
    {
        BarKeys.StringTable.bxq(),
        BarKeys.StringTable.bxr()
    };

    List<String> SpecifyNodesWallList = new List<String>
    {
        BarKeys.StringTable.bxs(),
        BarKeys.StringTable.bxt()
    };

    List<String> PressEnterList = new List<String>
    {
        BarKeys.StringTable.bxu(),
        BarKeys.StringTable.bxv()
    };

    List<String> WallThiknesList = new List<String>
    {
        BarKeys.StringTable.bya(),
        BarKeys.StringTable.byb()
    };

    List<String> HeightWallList = new List<String>
    {
        BarKeys.StringTable.byc(),
        BarKeys.StringTable.byd()
    };

    /// <summary>
    /// Same pair as ClassConcreteList.
    /// </summary>
    List<String> ConcreteClassList = new List<String>
    {
        BarKeys.StringTable.bvg(),
        BarKeys.StringTable.bvh()
    };

    List<String> NloadList = new List<String>
    {
        BarKeys.StringTable.bye(),
        BarKeys.StringTable.byf()
    };

    List<String> REinforceNameList = new List<String>
    {
        BarKeys.StringTable.bvi(),
        BarKeys.StringTable.bvj()
    };

    List<String> ReinforceList = new List<String>
    {
        BarKeys.StringTable.bvi(),
        BarKeys.StringTable.bvj()
    };

    List<String> OptimisationArmList = new List<String>
    {
        BarKeys.StringTable.bvk(),
        BarKeys.StringTable.bvl()
    };

    List<String> ProtectedLayerList = new List<String>
    {
        BarKeys.StringTable.bvc(),
        BarKeys.StringTable.bvd()
    };

    List<String> VerticalNumRebarList = new List<String>
    {
        BarKeys.StringTable.byg(),
        BarKeys.StringTable.byh()
    };

    List<String> DiamRebarVList = new List<String>
    {
        BarKeys.StringTable.bvo(),
        BarKeys.StringTable.bvp()
    };

    List<String> HorizontalNumRebarList = new List<String>
    {
        BarKeys.StringTable.byi(),
        BarKeys.StringTable.byj()
    };

    List<String> DiamRebarHList = new List<String>
    {
        BarKeys.StringTable.bvo(),
        BarKeys.StringTable.bvp()
    };

    /// <summary>
    /// Same pair as ReinforceClassList and ClassArmList. Only the second entry is also shared with
    /// KlassArmList.
    /// </summary>
    List<String> ArmClassWallList = new List<String>
    {
        BarKeys.StringTable.byk(),
        BarKeys.StringTable.bvx()
    };

    List<String> SelectArmList = new List<String>
    {
        BarKeys.StringTable.byl(),
        BarKeys.StringTable.bym()
    };

    List<String> ApplyWallList = new List<String>
    {
        BarKeys.StringTable.bvy(),
        BarKeys.StringTable.bvz()
    };

    List<String> ArmReinAreaList = new List<String>
    {
        BarKeys.StringTable.bvi(),
        BarKeys.StringTable.bvj()
    };

    List<String> OptimisatiomAreaList = new List<String>
    {
        BarKeys.StringTable.bvk(),
        BarKeys.StringTable.bvl()
    };

    List<String> ProtectOnTopList = new List<String>
    {
        BarKeys.StringTable.byn(),
        BarKeys.StringTable.byo()
    };

    List<String> ProtectOnBottomList = new List<String>
    {
        BarKeys.StringTable.byp(),
        BarKeys.StringTable.byq()
    };

    List<String> ProtectOnSideList = new List<String>
    {
        BarKeys.StringTable.byr(),
        BarKeys.StringTable.bys()
    };

    List<String> TopDiamAlongXList = new List<String>
    {
        BarKeys.StringTable.byt(),
        BarKeys.StringTable.byu()
    };

    List<String> TopStepAlongXList = new List<String>
    {
        BarKeys.StringTable.byv(),
        BarKeys.StringTable.byw()
    };

    List<String> TopDiamAlongYList = new List<String>
    {
        BarKeys.StringTable.byx(),
        BarKeys.StringTable.byy()
    };

    List<String> TopStepAlongYList = new List<String>
    {
        BarKeys.StringTable.byz(),
        BarKeys.StringTable.bza()
    };

    List<String> bottomDiamAlongXList = new List<String>
    {
        BarKeys.StringTable.bzb(),
        BarKeys.StringTable.bzc()
    };

    List<String> bottomStepAlongXList = new List<String>
    {
        BarKeys.StringTable.bzd(),
        BarKeys.StringTable.bze()
    };

    List<String> bottomDiamAlongYList = new List<String>
    {
        BarKeys.StringTable.bzf(),
        BarKeys.StringTable.bzg()
    };

    List<String> bottomStepAlongYList = new List<String>
    {
        BarKeys.StringTable.bzh(),
        BarKeys.StringTable.bzi()
    };

    /// <summary>
    /// GenSetingsList reuses this pair.
    /// </summary>
    List<String> GeneralSetingList = new List<String>
    {
        BarKeys.StringTable.bzj(),
        BarKeys.StringTable.bzk()
    };

    List<String> SideAList = new List<String>
    {
        BarKeys.StringTable.bzl(),
        BarKeys.StringTable.bzm()
    };

    List<String> SideBList = new List<String>
    {
        BarKeys.StringTable.bzn(),
        BarKeys.StringTable.bzo()
    };

    List<String> ImersDepthList = new List<String>
    {
        BarKeys.StringTable.bzp(),
        BarKeys.StringTable.bzq()
    };

    List<String> PrelimaryPitchList = new List<String>
    {
        BarKeys.StringTable.bzr(),
        BarKeys.StringTable.bzs()
    };

    List<String> MinDisList = new List<String>
    {
        BarKeys.StringTable.bzt(),
        BarKeys.StringTable.bzu()
    };

    List<String> AdditionalSetingsList = new List<String>
    {
        BarKeys.StringTable.bzv(),
        BarKeys.StringTable.bzw()
    };

    List<String> IterNumList = new List<String>
    {
        BarKeys.StringTable.bzx(),
        BarKeys.StringTable.bzy()
    };

    List<String> NumPipeFromMaxNList = new List<String>
    {
        BarKeys.StringTable.bzz(),
        BarKeys.StringTable.caa()
    };

    List<String> MaxDeviationList = new List<String>
    {
        BarKeys.StringTable.cab(),
        BarKeys.StringTable.cac()
    };

    List<String> CostOneMetrList = new List<String>
    {
        BarKeys.StringTable.cad(),
        BarKeys.StringTable.cae()
    };

    List<String> CostOfWorkList = new List<String>
    {
        BarKeys.StringTable.caf(),
        BarKeys.StringTable.cag()
    };

    List<String> LoaDOfFloorList = new List<String>
    {
        BarKeys.StringTable.cah(),
        BarKeys.StringTable.cai()
    };

    List<String> FlorHeightList = new List<String>
    {
        BarKeys.StringTable.caj(),
        BarKeys.StringTable.cak()
    };

    List<String> NumberOfFloorsList = new List<String>
    {
        BarKeys.StringTable.cal(),
        BarKeys.StringTable.cam()
    };

    List<String> ZoneMaximumLoadsList = new List<String>
    {
        BarKeys.StringTable.can(),
        BarKeys.StringTable.cao()
    };

    List<String> SpecifyLoadsList = new List<String>
    {
        BarKeys.StringTable.bxs(),
        BarKeys.StringTable.bxt()
    };

    List<String> PressEnterPipeList = new List<String>
    {
        BarKeys.StringTable.bxu(),
        BarKeys.StringTable.bxv()
    };

    List<String> MaxLoadOnPipeList = new List<String>
    {
        BarKeys.StringTable.cap(),
        BarKeys.StringTable.caq()
    };

    List<String> ClearModelList = new List<String>
    {
        BarKeys.StringTable.car(),
        BarKeys.StringTable.cas()
    };

    List<String> CoastList = new List<String>
    {
        BarKeys.StringTable.cat(),
        BarKeys.StringTable.cau()
    };

    List<String> NumIterSolverList = new List<String>
    {
        BarKeys.StringTable.cav(),
        BarKeys.StringTable.caw()
    };

    List<String> NumPilesList = new List<String>
    {
        BarKeys.StringTable.cax(),
        BarKeys.StringTable.cay()
    };

    List<String> MinloadPileList = new List<String>
    {
        BarKeys.StringTable.caz(),
        BarKeys.StringTable.cba()
    };

    List<String> MaxLoadOnPileList = new List<String>
    {
        BarKeys.StringTable.cbb(),
        BarKeys.StringTable.cbc()
    };

    List<String> SummaryLoadList = new List<String>
    {
        BarKeys.StringTable.cbd(),
        BarKeys.StringTable.cbe()
    };

    List<String> StartTopologyList = new List<String>
    {
        BarKeys.StringTable.cbf(),
        BarKeys.StringTable.cbg()
    };

    List<String> Lv3List = new List<String>
    {
        BarKeys.StringTable.cbh(),
        BarKeys.StringTable.cbi()
    };

    List<String> Lv2List = new List<String>
    {
        BarKeys.StringTable.cbj(),
        BarKeys.StringTable.cbk()
    };

    List<String> Lv1List = new List<String>
    {
        BarKeys.StringTable.cbl(),
        BarKeys.StringTable.cbm()
    };

    List<String> FoundList = new List<String>
    {
        BarKeys.StringTable.cbn(),
        BarKeys.StringTable.cbo()
    };

    List<String> close1List = new List<String>
    {
        BarKeys.StringTable.cbp(),
        BarKeys.StringTable.cbq()
    };

    List<String> NameOsiList = new List<String>
    {
        BarKeys.StringTable.cbr(),
        BarKeys.StringTable.cbs()
    };

    List<String> ENterList = new List<String>
    {
        BarKeys.StringTable.cbt(),
        BarKeys.StringTable.cbu()
    };

    List<String> PlaceAxisList = new List<String>
    {
        BarKeys.StringTable.cbv(),
        BarKeys.StringTable.cbw()
    };

    List<String> NameList = new List<String>
    {
        BarKeys.StringTable.cbx(),
        BarKeys.StringTable.cby()
    };

    List<String> DimenList = new List<String>
    {
        BarKeys.StringTable.cbz(),
        BarKeys.StringTable.cca()
    };

    List<String> DimenClearList = new List<String>
    {
        BarKeys.StringTable.ccb(),
        BarKeys.StringTable.ccc()
    };

    List<String> ImportDXFunderlayList = new List<String>
    {
        BarKeys.StringTable.ccd(),
        BarKeys.StringTable.cce()
    };

    List<String> DownloadDXFList = new List<String>
    {
        BarKeys.StringTable.ccf(),
        BarKeys.StringTable.ccg()
    };

    List<String> RemoveDXFList = new List<String>
    {
        BarKeys.StringTable.cch(),
        BarKeys.StringTable.cci()
    };

    List<String> ExportIFC1List = new List<String>
    {
        BarKeys.StringTable.ccj(),
        BarKeys.StringTable.cck()
    };

    /// <summary>
    /// Same pair as ExportIFC1List, so the ExportIFC1 and ExportIFC2 labels always match.
    /// </summary>
    List<String> ExportIFC2List = new List<String>
    {
        BarKeys.StringTable.ccj(),
        BarKeys.StringTable.cck()
    };

    List<String> ExportGeometryList = new List<String>
    {
        BarKeys.StringTable.ccl(),
        BarKeys.StringTable.ccm()
    };

    /// <summary>
    /// Its first entry is shared with EnterNameFileList and its second with InputFileNameList.
    /// EnterNameFileList is an exact copy of this list.
    /// </summary>
    List<String> EntarNameList = new List<String>
    {
        BarKeys.StringTable.ccn(),
        BarKeys.StringTable.bup()
    };

    List<String> DXFexportList = new List<String>
    {
        BarKeys.StringTable.cco(),
        BarKeys.StringTable.ccp()
    };

    List<String> OnlyOneFloorList = new List<String>
    {
        BarKeys.StringTable.ccq(),
        BarKeys.StringTable.ccr()
    };

    List<String> AttentionList = new List<String>
    {
        BarKeys.StringTable.ccs(),
        BarKeys.StringTable.cct()
    };

    List<String> PylonsColomnList = new List<String>
    {
        BarKeys.StringTable.ccu(),
        BarKeys.StringTable.ccv()
    };

    List<String> WallsList = new List<String>
    {
        BarKeys.StringTable.ccw(),
        BarKeys.StringTable.ccx()
    };

    List<String> FloorsList = new List<String>
    {
        BarKeys.StringTable.ccy(),
        BarKeys.StringTable.ccz()
    };

    List<String> importPNGList = new List<String>
    {
        BarKeys.StringTable.cda(),
        BarKeys.StringTable.cdb()
    };

    List<String> LoadPNGList = new List<String>
    {
        BarKeys.StringTable.cdc(),
        BarKeys.StringTable.cdd()
    };

    List<String> UnLoadPNGList = new List<String>
    {
        BarKeys.StringTable.cde(),
        BarKeys.StringTable.cdf()
    };

    List<String> GenSetingsList = new List<String>
    {
        BarKeys.StringTable.bzj(),
        BarKeys.StringTable.bzk()
    };

    /// <summary>
    /// The FEM group further down (LoadOnFloor1List, LiveLoad1List, KoefLive1List, DeadLoad1List,
    /// KoefDead1List) repeats this list and the four after it pair for pair. VremenNList,
    /// KoefVremenNList, PostNList and KoefPostNList repeat the last four of them again.
    /// </summary>
    List<String> LoadOnFloorList = new List<String>
    {
        BarKeys.StringTable.cdg(),
        BarKeys.StringTable.cdh()
    };

    List<String> LiveLoadList = new List<String>
    {
        BarKeys.StringTable.cdi(),
        BarKeys.StringTable.cdj()
    };

    /// <summary>
    /// The extra "f" in this name is matched by RefreshLabels, which reads KoefLivefList for the
    /// KoefLive label.
    /// </summary>
    List<String> KoefLivefList = new List<String>
    {
        BarKeys.StringTable.cdk(),
        BarKeys.StringTable.cdl()
    };

    List<String> DeadLoadList = new List<String>
    {
        BarKeys.StringTable.cdm(),
        BarKeys.StringTable.cdn()
    };

    List<String> KoefDeadList = new List<String>
    {
        BarKeys.StringTable.cdo(),
        BarKeys.StringTable.cdp()
    };

    /// <summary>
    /// NumLevels1List repeats this pair.
    /// </summary>
    List<String> NumLevelsList = new List<String>
    {
        BarKeys.StringTable.cdq(),
        BarKeys.StringTable.cdr()
    };

    /// <summary>
    /// SizeFE1List repeats this pair. sizeFEList keeps only the first entry and takes a different
    /// second one.
    /// </summary>
    List<String> SizeFElist = new List<String>
    {
        BarKeys.StringTable.cds(),
        BarKeys.StringTable.cdt()
    };

    List<String> InfoAboutLoadList = new List<String>
    {
        BarKeys.StringTable.cdu(),
        BarKeys.StringTable.cdv()
    };

    List<String> SmoothPeaksList = new List<String>
    {
        BarKeys.StringTable.cdw(),
        BarKeys.StringTable.cdx()
    };

    /// <summary>
    /// OptimazaciaList repeats this pair.
    /// </summary>
    List<String> OptimisationReinList = new List<String>
    {
        BarKeys.StringTable.cdy(),
        BarKeys.StringTable.cdz()
    };

    /// <summary>
    /// BetonOptionList repeats this pair.
    /// </summary>
    List<String> ConcSetingsList = new List<String>
    {
        BarKeys.StringTable.cea(),
        BarKeys.StringTable.ceb()
    };

    List<String> ConcreteClassVertList = new List<String>
    {
        BarKeys.StringTable.cec(),
        BarKeys.StringTable.ced()
    };

    List<String> ConcreteClassHorizList = new List<String>
    {
        BarKeys.StringTable.cee(),
        BarKeys.StringTable.cef()
    };

    /// <summary>
    /// ArmOptionList repeats this pair.
    /// </summary>
    List<String> ReinSettingsList = new List<String>
    {
        BarKeys.StringTable.ceg(),
        BarKeys.StringTable.ceh()
    };

    List<String> DiameterBackgroundList = new List<String>
    {
        BarKeys.StringTable.cei(),
        BarKeys.StringTable.cej()
    };

    List<String> PitchBackgroundReinList = new List<String>
    {
        BarKeys.StringTable.cek(),
        BarKeys.StringTable.cel()
    };

    List<String> ReinforceClassList = new List<String>
    {
        BarKeys.StringTable.byk(),
        BarKeys.StringTable.bvx()
    };

    /// <summary>
    /// DimenForArmList repeats this pair.
    /// </summary>
    List<String> DistanceToCenterList = new List<String>
    {
        BarKeys.StringTable.cem(),
        BarKeys.StringTable.cen()
    };

    List<String> MazximumReinProcentList = new List<String>
    {
        BarKeys.StringTable.ceo(),
        BarKeys.StringTable.cep()
    };

    List<String> CrackOpeningList = new List<String>
    {
        BarKeys.StringTable.ceq(),
        BarKeys.StringTable.cer()
    };

    /// <summary>
    /// KoefZapasList shares only the first entry of this list. Its second entry comes from a
    /// separate call, so the two labels agree in one variant and can differ in the other.
    /// </summary>
    List<String> KoefReserveList = new List<String>
    {
        BarKeys.StringTable.ces(),
        BarKeys.StringTable.cet()
    };

    List<String> CrackDiameterList = new List<String>
    {
        BarKeys.StringTable.ceu(),
        BarKeys.StringTable.cev()
    };

    List<String> MinDiamPylonList = new List<String>
    {
        BarKeys.StringTable.cew(),
        BarKeys.StringTable.cex()
    };

    List<String> MinDiamWallsVertList = new List<String>
    {
        BarKeys.StringTable.cey(),
        BarKeys.StringTable.cez()
    };

    List<String> MinDiamWallsHorList = new List<String>
    {
        BarKeys.StringTable.cfa(),
        BarKeys.StringTable.cfb()
    };

    List<String> Info2List = new List<String>
    {
        BarKeys.StringTable.cfc(),
        BarKeys.StringTable.cfd()
    };

    List<String> CreateDataSetList = new List<String>
    {
        BarKeys.StringTable.cfe(),
        BarKeys.StringTable.cff()
    };

    List<String> CreateDataList = new List<String>
    {
        BarKeys.StringTable.cfg(),
        BarKeys.StringTable.cfh()
    };

    List<String> ClearDataList = new List<String>
    {
        BarKeys.StringTable.cfi(),
        BarKeys.StringTable.cfj()
    };

    List<String> SolveTimeList = new List<String>
    {
        BarKeys.StringTable.cfk(),
        BarKeys.StringTable.cfl()
    };

    List<String> StartSolveList = new List<String>
    {
        BarKeys.StringTable.cfm(),
        BarKeys.StringTable.cfn()
    };

    List<String> FEMnetSetingsList = new List<String>
    {
        BarKeys.StringTable.cfo(),
        BarKeys.StringTable.hh()
    };

    List<String> SizeFE1List = new List<String>
    {
        BarKeys.StringTable.cds(),
        BarKeys.StringTable.cdt()
    };

    List<String> NumLevels1List = new List<String>
    {
        BarKeys.StringTable.cdq(),
        BarKeys.StringTable.cdr()
    };

    List<String> LoadOnFloor1List = new List<String>
    {
        BarKeys.StringTable.cdg(),
        BarKeys.StringTable.cdh()
    };

    List<String> LiveLoad1List = new List<String>
    {
        BarKeys.StringTable.cdi(),
        BarKeys.StringTable.cdj()
    };

    List<String> KoefLive1List = new List<String>
    {
        BarKeys.StringTable.cdk(),
        BarKeys.StringTable.cdl()
    };

    List<String> DeadLoad1List = new List<String>
    {
        BarKeys.StringTable.cdm(),
        BarKeys.StringTable.cdn()
    };

    List<String> KoefDead1List = new List<String>
    {
        BarKeys.StringTable.cdo(),
        BarKeys.StringTable.cdp()
    };

    List<String> Info3List = new List<String>
    {
        BarKeys.StringTable.cfp(),
        BarKeys.StringTable.cfq()
    };

    List<String> CreateResultsList = new List<String>
    {
        BarKeys.StringTable.cfr(),
        BarKeys.StringTable.cfs()
    };

    List<String> EnterNameFileList = new List<String>
    {
        BarKeys.StringTable.ccn(),
        BarKeys.StringTable.bup()
    };

    List<String> ChoiseResultsList = new List<String>
    {
        BarKeys.StringTable.cft(),
        BarKeys.StringTable.cfu()
    };

    /// <summary>
    /// ClearCmartCityList and ClearSSNList repeat this pair, so all three clear labels show the
    /// same text.
    /// </summary>
    List<String> ClearResultsList = new List<String>
    {
        BarKeys.StringTable.cfv(),
        BarKeys.StringTable.cfw()
    };

    List<String> ScaleCoefList = new List<String>
    {
        BarKeys.StringTable.cfx(),
        BarKeys.StringTable.cfy()
    };

    List<String> RunLolverFEMnetList = new List<String>
    {
        BarKeys.StringTable.cfz(),
        BarKeys.StringTable.cga()
    };

    List<String> Info4List = new List<String>
    {
        BarKeys.StringTable.cgb(),
        BarKeys.StringTable.cgc()
    };

    /// <summary>
    /// accurationList repeats this pair, so the CSM and accuration labels always match.
    /// </summary>
    List<String> CSMlist = new List<String>
    {
        BarKeys.StringTable.cgd(),
        BarKeys.StringTable.cge()
    };

    List<String> ChoiseDirList = new List<String>
    {
        BarKeys.StringTable.cgf(),
        BarKeys.StringTable.cgg()
    };

    List<String> EpylonsList = new List<String>
    {
        BarKeys.StringTable.cgh(),
        BarKeys.StringTable.cgi()
    };

    List<String> MidlPaList = new List<String>
    {
        BarKeys.StringTable.cgj(),
        BarKeys.StringTable.cgk()
    };

    List<String> KaeroList = new List<String>
    {
        BarKeys.StringTable.cgl(),
        BarKeys.StringTable.cgm()
    };

    List<String> FirstNuList = new List<String>
    {
        BarKeys.StringTable.cgn(),
        BarKeys.StringTable.cgo()
    };

    List<String> XZdispList = new List<String>
    {
        BarKeys.StringTable.cgp(),
        BarKeys.StringTable.cgq()
    };

    List<String> AccelerationList = new List<String>
    {
        BarKeys.StringTable.cgr(),
        BarKeys.StringTable.cgs()
    };

    /// <summary>
    /// L176List through L211List feed the AuxiliaryLabel fields of the same number. Several are
    /// exact copies: L182List and L186List match L178List, L183List and L187List match L179List,
    /// and L210List matches close1List.
    /// </summary>
    List<String> L176List = new List<String>
    {
        BarKeys.StringTable.cgt(),
        BarKeys.StringTable.cgu()
    };

    List<String> L177List = new List<String>
    {
        BarKeys.StringTable.cgv(),
        BarKeys.StringTable.cgw()
    };

    List<String> L178List = new List<String>
    {
        BarKeys.StringTable.cgx(),
        BarKeys.StringTable.cgy()
    };

    List<String> L179List = new List<String>
    {
        BarKeys.StringTable.cgz(),
        BarKeys.StringTable.cha()
    };

    List<String> L180List = new List<String>
    {
        BarKeys.StringTable.chb(),
        BarKeys.StringTable.chc()
    };

    List<String> L181List = new List<String>
    {
        BarKeys.StringTable.chd(),
        BarKeys.StringTable.che()
    };

    List<String> L182List = new List<String>
    {
        BarKeys.StringTable.cgx(),
        BarKeys.StringTable.cgy()
    };

    List<String> L183List = new List<String>
    {
        BarKeys.StringTable.cgz(),
        BarKeys.StringTable.cha()
    };

    List<String> L184List = new List<String>
    {
        BarKeys.StringTable.chf(),
        BarKeys.StringTable.chg()
    };

    List<String> L185List = new List<String>
    {
        BarKeys.StringTable.chh(),
        BarKeys.StringTable.chi()
    };

    List<String> L186List = new List<String>
    {
        BarKeys.StringTable.cgx(),
        BarKeys.StringTable.cgy()
    };

    List<String> L187List = new List<String>
    {
        BarKeys.StringTable.cgz(),
        BarKeys.StringTable.cha()
    };

    List<String> L188List = new List<String>
    {
        BarKeys.StringTable.chj(),
        BarKeys.StringTable.chk()
    };

    List<String> L189List = new List<String>
    {
        BarKeys.StringTable.chl(),
        BarKeys.StringTable.chm()
    };

    List<String> L190List = new List<String>
    {
        BarKeys.StringTable.chn(),
        BarKeys.StringTable.cho()
    };

    List<String> L191List = new List<String>
    {
        BarKeys.StringTable.chp(),
        BarKeys.StringTable.chq()
    };

    List<String> L192List = new List<String>
    {
        BarKeys.StringTable.chr(),
        BarKeys.StringTable.chs()
    };

    List<String> L193List = new List<String>
    {
        BarKeys.StringTable.cht(),
        BarKeys.StringTable.chu()
    };

    List<String> L194List = new List<String>
    {
        BarKeys.StringTable.chv(),
        BarKeys.StringTable.chw()
    };

    List<String> L195List = new List<String>
    {
        BarKeys.StringTable.chx(),
        BarKeys.StringTable.chy()
    };

    List<String> L196List = new List<String>
    {
        BarKeys.StringTable.chz(),
        BarKeys.StringTable.cia()
    };

    List<String> L197List = new List<String>
    {
        BarKeys.StringTable.cib(),
        BarKeys.StringTable.cic()
    };

    List<String> L198List = new List<String>
    {
        BarKeys.StringTable.cid(),
        BarKeys.StringTable.cie()
    };

    List<String> L199List = new List<String>
    {
        BarKeys.StringTable.cif(),
        BarKeys.StringTable.cig()
    };

    List<String> L200List = new List<String>
    {
        BarKeys.StringTable.cih(),
        BarKeys.StringTable.cii()
    };

    List<String> L201List = new List<String>
    {
        BarKeys.StringTable.cij(),
        BarKeys.StringTable.cik()
    };

    List<String> L202List = new List<String>
    {
        BarKeys.StringTable.cil(),
        BarKeys.StringTable.cim()
    };

    List<String> L203List = new List<String>
    {
        BarKeys.StringTable.cin(),
        BarKeys.StringTable.cio()
    };

    List<String> L204List = new List<String>
    {
        BarKeys.StringTable.cip(),
        BarKeys.StringTable.ciq()
    };

    List<String> L205List = new List<String>
    {
        BarKeys.StringTable.cir(),
        BarKeys.StringTable.cis()
    };

    List<String> L206List = new List<String>
    {
        BarKeys.StringTable.cit(),
        BarKeys.StringTable.ciu()
    };

    List<String> L207List = new List<String>
    {
        BarKeys.StringTable.civ(),
        BarKeys.StringTable.ciw()
    };

    List<String> L208List = new List<String>
    {
        BarKeys.StringTable.cix(),
        BarKeys.StringTable.ciy()
    };

    List<String> L209List = new List<String>
    {
        BarKeys.StringTable.ciz(),
        BarKeys.StringTable.cja()
    };

    List<String> L210List = new List<String>
    {
        BarKeys.StringTable.cbp(),
        BarKeys.StringTable.cbq()
    };

    List<String> SysOptionList = new List<String>
    {
        BarKeys.StringTable.cjb(),
        BarKeys.StringTable.cjc()
    };

    List<String> L211List = new List<String>
    {
        BarKeys.StringTable.cjd(),
        BarKeys.StringTable.cje()
    };

    /// <summary>
    /// This list and the nine after it feed tooltips rather than labels. In RefreshLabels they go,
    /// in declaration order, to TooltipButton1 through TooltipButton10. Their names do not mention
    /// the button, so the order of the tooltip assignments is the only link.
    /// </summary>
    List<String> DXFlayersList = new List<String>
    {
        BarKeys.StringTable.cjf(),
        BarKeys.StringTable.cjg()
    };

    List<String> ConcretListList = new List<String>
    {
        BarKeys.StringTable.cjh(),
        BarKeys.StringTable.cji()
    };

    List<String> ProtectTexstList = new List<String>
    {
        BarKeys.StringTable.cjj(),
        BarKeys.StringTable.cjk()
    };

    List<String> VisualPropList = new List<String>
    {
        BarKeys.StringTable.cjl(),
        BarKeys.StringTable.cjm()
    };

    List<String> ArmListList = new List<String>
    {
        BarKeys.StringTable.cjn(),
        BarKeys.StringTable.cjo()
    };

    List<String> LoadListList = new List<String>
    {
        BarKeys.StringTable.cjp(),
        BarKeys.StringTable.cjq()
    };

    List<String> RebarListList = new List<String>
    {
        BarKeys.StringTable.cjr(),
        BarKeys.StringTable.cjs()
    };

    List<String> TexstListList = new List<String>
    {
        BarKeys.StringTable.cjt(),
        BarKeys.StringTable.cju()
    };

    List<String> VisualListList = new List<String>
    {
        BarKeys.StringTable.cjv(),
        BarKeys.StringTable.cjw()
    };

    List<String> FiExList = new List<String>
    {
        BarKeys.StringTable.cjx(),
        BarKeys.StringTable.cjy()
    };

    /// <summary>
    /// Unlike the preceding tooltip lists, these two are named after the buttons they feed,
    /// TooltipButton11 and TooltipButton12.
    /// </summary>
    List<String> TooltipButton11List = new List<String>
    {
        BarKeys.StringTable.cjz(),
        BarKeys.StringTable.cka()
    };

    List<String> TooltipButton12List = new List<String>
    {
        BarKeys.StringTable.ckb(),
        BarKeys.StringTable.ckc()
    };

    /// <summary>
    /// SPP1List through SPP13List feed ParameterItem1 through ParameterItem13 in matching numeric
    /// order.
    /// </summary>
    List<String> SPP1List = new List<String>
    {
        BarKeys.StringTable.ckd(),
        BarKeys.StringTable.cke()
    };

    List<String> SPP2List = new List<String>
    {
        BarKeys.StringTable.ckf(),
        BarKeys.StringTable.ckg()
    };

    List<String> SPP3List = new List<String>
    {
        BarKeys.StringTable.ckh(),
        BarKeys.StringTable.cki()
    };

    List<String> SPP4List = new List<String>
    {
        BarKeys.StringTable.ckj(),
        BarKeys.StringTable.ckk()
    };

    List<String> SPP5List = new List<String>
    {
        BarKeys.StringTable.ckl(),
        BarKeys.StringTable.ckm()
    };

    List<String> SPP6List = new List<String>
    {
        BarKeys.StringTable.ckn(),
        BarKeys.StringTable.cko()
    };

    List<String> SPP7List = new List<String>
    {
        BarKeys.StringTable.ckp(),
        BarKeys.StringTable.ckq()
    };

    List<String> SPP8List = new List<String>
    {
        BarKeys.StringTable.ckr(),
        BarKeys.StringTable.cks()
    };

    List<String> SPP9List = new List<String>
    {
        BarKeys.StringTable.ckt(),
        BarKeys.StringTable.cku()
    };

    List<String> SPP10List = new List<String>
    {
        BarKeys.StringTable.ckv(),
        BarKeys.StringTable.ckw()
    };

    List<String> SPP11List = new List<String>
    {
        BarKeys.StringTable.ckx(),
        BarKeys.StringTable.cky()
    };

    List<String> SPP12List = new List<String>
    {
        BarKeys.StringTable.ckz(),
        BarKeys.StringTable.cla()
    };

    List<String> SPP13List = new List<String>
    {
        BarKeys.StringTable.clb(),
        BarKeys.StringTable.clc()
    };

    /// <summary>
    /// Feeds the GAP label.
    /// </summary>
    List<String> GAPtext = new List<String>
    {
        BarKeys.StringTable.cld(),
        BarKeys.StringTable.cle()
    };

    List<String> SCnamePanelList = new List<String>
    {
        BarKeys.StringTable.clf(),
        BarKeys.StringTable.clg()
    };

    /// <summary>
    /// Its first entry is shared with SizeFElist and SizeFE1List, and its second with
    /// SizeFEsoilList.
    /// </summary>
    List<String> sizeFEList = new List<String>
    {
        BarKeys.StringTable.cds(),
        BarKeys.StringTable.clh()
    };

    List<String> LoadOnPlaneList = new List<String>
    {
        BarKeys.StringTable.cli(),
        BarKeys.StringTable.clj()
    };

    List<String> VremenNList = new List<String>
    {
        BarKeys.StringTable.cdi(),
        BarKeys.StringTable.cdj()
    };

    List<String> KoefVremenNList = new List<String>
    {
        BarKeys.StringTable.cdk(),
        BarKeys.StringTable.cdl()
    };

    List<String> PostNList = new List<String>
    {
        BarKeys.StringTable.cdm(),
        BarKeys.StringTable.cdn()
    };

    List<String> KoefPostNList = new List<String>
    {
        BarKeys.StringTable.cdo(),
        BarKeys.StringTable.cdp()
    };

    List<String> DiscriptionList = new List<String>
    {
        BarKeys.StringTable.clk(),
        BarKeys.StringTable.cll()
    };

    List<String> accurationList = new List<String>
    {
        BarKeys.StringTable.cgd(),
        BarKeys.StringTable.cge()
    };

    List<String> BetonOptionList = new List<String>
    {
        BarKeys.StringTable.cea(),
        BarKeys.StringTable.ceb()
    };

    List<String> KlassVertList = new List<String>
    {
        BarKeys.StringTable.clm(),
        BarKeys.StringTable.cln()
    };

    List<String> KlassHorList = new List<String>
    {
        BarKeys.StringTable.clo(),
        BarKeys.StringTable.clp()
    };

    List<String> ArmOptionList = new List<String>
    {
        BarKeys.StringTable.ceg(),
        BarKeys.StringTable.ceh()
    };

    List<String> DiamCrackList = new List<String>
    {
        BarKeys.StringTable.clq(),
        BarKeys.StringTable.clr()
    };

    List<String> ClassArmList = new List<String>
    {
        BarKeys.StringTable.byk(),
        BarKeys.StringTable.bvx()
    };

    List<String> DimenForArmList = new List<String>
    {
        BarKeys.StringTable.cem(),
        BarKeys.StringTable.cen()
    };

    List<String> MaxProcList = new List<String>
    {
        BarKeys.StringTable.cls(),
        BarKeys.StringTable.clt()
    };

    List<String> CrackBList = new List<String>
    {
        BarKeys.StringTable.clu(),
        BarKeys.StringTable.clv()
    };

    List<String> KoefZapasList = new List<String>
    {
        BarKeys.StringTable.ces(),
        BarKeys.StringTable.clw()
    };

    List<String> DiamFonArmList = new List<String>
    {
        BarKeys.StringTable.clx(),
        BarKeys.StringTable.cly()
    };

    List<String> ShagFonArmList = new List<String>
    {
        BarKeys.StringTable.clz(),
        BarKeys.StringTable.cma()
    };

    List<String> MinDiamVertList = new List<String>
    {
        BarKeys.StringTable.cmb(),
        BarKeys.StringTable.cmc()
    };

    List<String> MinDiamHorList = new List<String>
    {
        BarKeys.StringTable.cmd(),
        BarKeys.StringTable.cme()
    };

    List<String> FonArmList = new List<String>
    {
        BarKeys.StringTable.cmf(),
        BarKeys.StringTable.cmg()
    };

    List<String> ObrezatArmList = new List<String>
    {
        BarKeys.StringTable.cmh(),
        BarKeys.StringTable.cmi()
    };

    List<String> VerhArmXList = new List<String>
    {
        BarKeys.StringTable.cmj(),
        BarKeys.StringTable.cmk()
    };

    List<String> VerhArmYList = new List<String>
    {
        BarKeys.StringTable.cml(),
        BarKeys.StringTable.cmm()
    };

    List<String> NizArmXList = new List<String>
    {
        BarKeys.StringTable.cmn(),
        BarKeys.StringTable.cmo()
    };

    List<String> NizArmYList = new List<String>
    {
        BarKeys.StringTable.cmp(),
        BarKeys.StringTable.cmq()
    };

    List<String> ShirinaZoniList = new List<String>
    {
        BarKeys.StringTable.cmr(),
        BarKeys.StringTable.cms()
    };

    List<String> ShagDopArmList = new List<String>
    {
        BarKeys.StringTable.cmt(),
        BarKeys.StringTable.cmu()
    };

    List<String> OptimazaciaList = new List<String>
    {
        BarKeys.StringTable.cdy(),
        BarKeys.StringTable.cdz()
    };

    List<String> ClearCmartCityList = new List<String>
    {
        BarKeys.StringTable.cfv(),
        BarKeys.StringTable.cfw()
    };

    List<String> StartAnalyzisList = new List<String>
    {
        BarKeys.StringTable.cmv(),
        BarKeys.StringTable.cmw()
    };

    List<String> OptionsList = new List<String>
    {
        BarKeys.StringTable.cmx(),
        BarKeys.StringTable.cmy()
    };

    List<String> SizeFEsoilList = new List<String>
    {
        BarKeys.StringTable.cmz(),
        BarKeys.StringTable.clh()
    };

    List<String> InfoSSNList = new List<String>
    {
        BarKeys.StringTable.cna(),
        BarKeys.StringTable.cnb()
    };

    List<String> ClearSSNList = new List<String>
    {
        BarKeys.StringTable.cfv(),
        BarKeys.StringTable.cfw()
    };

    /// <summary>
    /// Its second entry is shared with StartAnalyzisList. The first entries differ, so the two
    /// start labels agree only in the second variant.
    /// </summary>
    List<String> StartSSNList = new List<String>
    {
        BarKeys.StringTable.cnc(),
        BarKeys.StringTable.cmw()
    };

    List<String> Info2SSNList = new List<String>
    {
        BarKeys.StringTable.cnd(),
        BarKeys.StringTable.cne()
    };
    
    /// <summary>
    /// Unity calls Start once, after Awake and before the component's first Update, and only if the
    /// component is enabled. Any exception thrown here (missing file, unexpected stream content,
    /// empty array) ends Start before RefreshLabels runs. In that case every label keeps the text
    /// it was given in the scene and i stays at its default.
    /// </summary>
    void Start() {
        
        int[] nut = new int[1];
        // Plain string concatenation inserts no separator, so the string returned by the
        // StringTable call must supply whatever separator the full path needs. The
        // FileStream(path, FileMode) constructor opens the file for reading and writing. It throws
        // FileNotFoundException when the file is absent and fails if the file is read-only.
        FileStream file = new FileStream(Application.persistentDataPath + BarKeys.StringTable.hm(),
            FileMode.Open);
        BinaryFormatter formatter = new BinaryFormatter();
        // The binder has to be in place before Deserialize is called, because the formatter
        // resolves type names from the stream while reading. Set after the call, it would not
        // affect this read.
        formatter.Binder = new IntArrayBinder();
        // Reads one object graph from the start of the stream. The cast succeeds only when the
        // root object is an int array, and any other type name that reaches IntArrayBinder is
        // rejected earlier by a SerializationException.
        nut = (int[])formatter.Deserialize(file);
        // Releases the file handle so the same file can be opened again, for example by code that
        // writes a new index.
        file.Close();
        // Only the first element is used and any further elements are ignored, so {1, 7} gives i =
        // 1. An empty array throws IndexOutOfRangeException here. A value other than 0 or 1 is
        // stored without complaint and only fails later in RefreshLabels.
        i = nut[0];
        
        // Has to follow the assignment to i, since RefreshLabels reads i on every line.
        RefreshLabels();
        
    }
    

    /// <summary>
    /// Copies entry i of each list into its label, then into each tooltip, one statement at a time
    /// in the order written. Every list has two entries, so i outside 0 and 1 throws
    /// ArgumentOutOfRangeException on the first statement, before any label changes. A null label
    /// or missing TooltipHandler throws partway through and leaves the later targets untouched.
    /// With i = 1, SaveFile gets the second entry of SaveFIleList, OpenFile the second of
    /// OpenFIleList, and so on. It is public, but i changes only in Start, so a repeat call
    /// reapplies the same variant.
    /// </summary>
    public void RefreshLabels()
    {
        
        // SaveFile is set before OpenFile although the fields are declared in the opposite order.
        // Each statement is independent, so the order matters only for which labels are already
        // updated when a later statement throws.
        SaveFile.text = SaveFIleList[i];
        OpenFile.text = OpenFIleList[i];
        InputFileName.text = InputFileNameList[i];
        SaveInfo.text = SaveFileInfo[i];
        Concrete.text = ConcreteList[i];
        Zcoord.text = ZcoordList[i];
        Shirina.text = ShirinaList[i];
        Dlina.text = DlinaList[i];
        Height.text = HeightList[i];
        thiknes.text = thiknesList[i];
        AngleRotation.text = AngleRotationList[i];
        ClassConcrete.text = ClassConcreteList[i];
        Reinforcement.text = ReinforcementList[i];
        ArmON.text = ArmONList[i];
        Optimisation.text = OptimisationList[i];
        NumRebarX.text = NumRebarXList[i];
        DiamRebarX.text = DiamRebarXList[i];
        TransverseArm.text = TransverseArmList[i];
        DiamTransverseArm.text = DiamTransverseArmList[i];
        StepTransArm.text = StepTransArmList[i];
        KlassArm.text = KlassArmList[i];
        Apply.text = ApplyList[i];
        Info.text = InfoList[i];
        SolverParam.text = SolverParamList[i];
        VerticalForce.text = VerticalForceList[i];
        BendinMoment.text = BendinMomentList[i];
        shearForce.text = shearForceList[i];
        ConcreteKoef.text = ConcreteKoefList[i];
        MaxProcArm.text = MaxProcArmList[i];
        MinProcArm.text = MinProcArmList[i];
        KoefConcretJob.text = KoefConcretJobList[i];
        MaxNumIter.text = MaxNumIterList[i];
        AccuraceSolver.text = AccuraceSolverList[i];
        Excenter.text = ExcenterList[i];
        PunchingСalculation.text = PunchingСalculationList[i];
        NumLevel.text = NumLevelList[i];
        PlateThiknes.text = PlateThiknesList[i];
        ConcretPlateClass.text = ConcretPlateClassList[i];
        ArmPunching.text = ArmPunchingList[i];
        CheckSection.text = CheckSectionList[i];
        SelectSection.text = SelectSectionList[i];
        SelectAllSection.text = SelectAllSectionList[i];
        SelectOnlyArm.text = SelectOnlyArmList[i];
        ConcretSetings.text = ConcretSetingsList[i];
        SpecifyNodes.text = SpecifyNodesList[i];
        EnterComplete.text = EnterCompleteList[i];
        SlabThiknes.text = SlabThiknesList[i];
        // Placed before the wall settings labels, following the list declaration order rather than
        // the field order, where LoadWall appears among the later wall fields.
        LoadWall.text = LoadWallList[i];
        ConcretSetingsWall.text = ConcretSetingsWallList[i];
        SpecifyNodesWall.text = SpecifyNodesWallList[i];
        PressEnter.text = PressEnterList[i];
        WallThiknes.text = WallThiknesList[i];
        HeightWall.text = HeightWallList[i];
        ConcreteClass.text = ConcreteClassList[i];
        Nload.text = NloadList[i];
        REinforceName.text = REinforceNameList[i];
        Reinforce.text = ReinforceList[i];
        OptimisationArm.text = OptimisationArmList[i];
        ProtectedLayer.text = ProtectedLayerList[i];
        VerticalNumRebar.text = VerticalNumRebarList[i];
        DiamRebarV.text = DiamRebarVList[i];
        HorizontalNumRebar.text = HorizontalNumRebarList[i];
        DiamRebarH.text = DiamRebarHList[i];
        ArmClassWall.text = ArmClassWallList[i];
        SelectArm.text = SelectArmList[i];
        ApplyWall.text = ApplyWallList[i];
        ArmReinArea.text = ArmReinAreaList[i];
        OptimisatiomArea.text = OptimisatiomAreaList[i];
        ProtectOnTop.text = ProtectOnTopList[i];
        ProtectOnBottom.text = ProtectOnBottomList[i];
        ProtectOnSide.text = ProtectOnSideList[i];
        TopDiamAlongX.text = TopDiamAlongXList[i];
        TopStepAlongX.text = TopStepAlongXList[i];
        TopDiamAlongY.text = TopDiamAlongYList[i];
        TopStepAlongY.text = TopStepAlongYList[i];
        bottomDiamAlongX.text = bottomDiamAlongXList[i];
        bottomStepAlongX.text = bottomStepAlongXList[i];
        bottomDiamAlongY.text = bottomDiamAlongYList[i];
        bottomStepAlongY.text = bottomStepAlongYList[i];
        GeneralSeting.text = GeneralSetingList[i];
        SideA.text = SideAList[i];
        SideB.text = SideBList[i];
        ImersDepth.text = ImersDepthList[i];
        PrelimaryPitch.text = PrelimaryPitchList[i];
        MinDis.text = MinDisList[i];
        AdditionalSetings.text = AdditionalSetingsList[i];
        IterNum.text = IterNumList[i];
        NumPipeFromMaxN.text = NumPipeFromMaxNList[i];
        MaxDeviation.text = MaxDeviationList[i];
        CostOneMetr.text = CostOneMetrList[i];
        CostOfWork.text = CostOfWorkList[i];
        LoaDOfFloor.text = LoaDOfFloorList[i];
        FlorHeight.text = FlorHeightList[i];
        NumberOfFloors.text = NumberOfFloorsList[i];
        ZoneMaximumLoads.text = ZoneMaximumLoadsList[i];
        SpecifyLoads.text = SpecifyLoadsList[i];
        PressEnterPipe.text = PressEnterPipeList[i];
        MaxLoadOnPipe.text = MaxLoadOnPipeList[i];
        ClearModel.text = ClearModelList[i];
        Coast.text = CoastList[i];
        NumIterSolver.text = NumIterSolverList[i];
        NumPiles.text = NumPilesList[i];
        MinloadPile.text = MinloadPileList[i];
        MaxLoadOnPile.text = MaxLoadOnPileList[i];
        SummaryLoad.text = SummaryLoadList[i];
        StartTopology.text = StartTopologyList[i];
        Lv3.text = Lv3List[i];
        Lv2.text = Lv2List[i];
        Lv1.text = Lv1List[i];
        Found.text = FoundList[i];
        close1.text = close1List[i];
        NameOsi.text = NameOsiList[i];
        ENter.text = ENterList[i];
        PlaceAxis.text = PlaceAxisList[i];
        Name.text = NameList[i];
        Dimen.text = DimenList[i];
        DimenClear.text = DimenClearList[i];
        ImportDXFunderlay.text = ImportDXFunderlayList[i];
        DownloadDXF.text = DownloadDXFList[i];
        RemoveDXF.text = RemoveDXFList[i];
        ExportIFC1.text = ExportIFC1List[i];
        ExportIFC2.text = ExportIFC2List[i];
        ExportGeometry.text = ExportGeometryList[i];
        EntarName.text = EntarNameList[i];
        DXFexport.text = DXFexportList[i];
        OnlyOneFloor.text = OnlyOneFloorList[i];
        Attention.text = AttentionList[i];
        PylonsColomn.text = PylonsColomnList[i];
        Walls.text = WallsList[i];
        Floors.text = FloorsList[i];
        importPNG.text = importPNGList[i];
        LoadPNG.text = LoadPNGList[i];
        UnLoadPNG.text = UnLoadPNGList[i];
        GenSetings.text = GenSetingsList[i];
        LoadOnFloor.text = LoadOnFloorList[i];
        LiveLoad.text = LiveLoadList[i];
        // Reads KoefLivefList, spelled with the extra "f", as declared.
        KoefLive.text = KoefLivefList[i];
        DeadLoad.text = DeadLoadList[i];
        KoefDead.text = KoefDeadList[i];
        NumLevels.text = NumLevelsList[i];
        // Uses SizeFElist (lower-case "l"). The differently cased sizeFE label is filled later
        // from sizeFEList.
        SizeFE.text = SizeFElist[i];
        InfoAboutLoad.text = InfoAboutLoadList[i];
        SmoothPeaks.text = SmoothPeaksList[i];
        OptimisationRein.text = OptimisationReinList[i];
        ConcSetings.text = ConcSetingsList[i];
        ConcreteClassVert.text = ConcreteClassVertList[i];
        ConcreteClassHoriz.text = ConcreteClassHorizList[i];
        ReinSettings.text = ReinSettingsList[i];
        DiameterBackground.text = DiameterBackgroundList[i];
        PitchBackgroundRein.text = PitchBackgroundReinList[i];
        ReinforceClass.text = ReinforceClassList[i];
        DistanceToCenter.text = DistanceToCenterList[i];
        MazximumReinProcent.text = MazximumReinProcentList[i];
        CrackOpening.text = CrackOpeningList[i];
        KoefReserve.text = KoefReserveList[i];
        CrackDiameter.text = CrackDiameterList[i];
        MinDiamPylon.text = MinDiamPylonList[i];
        MinDiamWallsVert.text = MinDiamWallsVertList[i];
        MinDiamWallsHor.text = MinDiamWallsHorList[i];
        Info2.text = Info2List[i];
        CreateDataSet.text = CreateDataSetList[i];
        CreateData.text = CreateDataList[i];
        ClearData.text = ClearDataList[i];
        SolveTime.text = SolveTimeList[i];
        StartSolve.text = StartSolveList[i];
        // The FEM settings labels from here to KoefDead1 repeat text used by the earlier load and
        // mesh labels, because their lists share the same StringTable pairs.
        FEMnetSetings.text = FEMnetSetingsList[i];
        SizeFE1.text = SizeFE1List[i];
        NumLevels1.text = NumLevels1List[i];
        LoadOnFloor1.text = LoadOnFloor1List[i];
        LiveLoad1.text = LiveLoad1List[i];
        KoefLive1.text = KoefLive1List[i];
        DeadLoad1.text = DeadLoad1List[i];
        KoefDead1.text = KoefDead1List[i];
        Info3.text = Info3List[i];
        CreateResults.text = CreateResultsList[i];
        EnterNameFile.text = EnterNameFileList[i];
        ChoiseResults.text = ChoiseResultsList[i];
        ClearResults.text = ClearResultsList[i];
        ScaleCoef.text = ScaleCoefList[i];
        RunLolverFEMnet.text = RunLolverFEMnetList[i];
        Info4.text = Info4List[i];
        CSM.text = CSMlist[i];
        ChoiseDir.text = ChoiseDirList[i];
        Epylons.text = EpylonsList[i];
        MidlPa.text = MidlPaList[i];
        Kaero.text = KaeroList[i];
        FirstNu.text = FirstNuList[i];
        XZdisp.text = XZdispList[i];
        Acceleration.text = AccelerationList[i];
        // From here to AuxiliaryLabel211 each label number matches its list number. Because L182,
        // L183, L186, L187 and L210 copy other lists, several of these labels always display the
        // same text as another label.
        AuxiliaryLabel176.text = L176List[i];
        AuxiliaryLabel177.text = L177List[i];
        AuxiliaryLabel178.text = L178List[i];
        AuxiliaryLabel179.text = L179List[i];
        AuxiliaryLabel180.text = L180List[i];
        AuxiliaryLabel181.text = L181List[i];
        AuxiliaryLabel182.text = L182List[i];
        AuxiliaryLabel183.text = L183List[i];
        AuxiliaryLabel184.text = L184List[i];
        AuxiliaryLabel185.text = L185List[i];
        AuxiliaryLabel186.text = L186List[i];
        AuxiliaryLabel187.text = L187List[i];
        AuxiliaryLabel188.text = L188List[i];
        AuxiliaryLabel189.text = L189List[i];
        AuxiliaryLabel190.text = L190List[i];
        AuxiliaryLabel191.text = L191List[i];
        AuxiliaryLabel192.text = L192List[i];
        AuxiliaryLabel193.text = L193List[i];
        AuxiliaryLabel194.text = L194List[i];
        AuxiliaryLabel195.text = L195List[i];
        AuxiliaryLabel196.text = L196List[i];
        AuxiliaryLabel197.text = L197List[i];
        AuxiliaryLabel198.text = L198List[i];
        AuxiliaryLabel199.text = L199List[i];
        AuxiliaryLabel200.text = L200List[i];
        AuxiliaryLabel201.text = L201List[i];
        AuxiliaryLabel202.text = L202List[i];
        AuxiliaryLabel203.text = L203List[i];
        AuxiliaryLabel204.text = L204List[i];
        AuxiliaryLabel205.text = L205List[i];
        AuxiliaryLabel206.text = L206List[i];
        AuxiliaryLabel207.text = L207List[i];
        AuxiliaryLabel208.text = L208List[i];
        AuxiliaryLabel209.text = L209List[i];
        AuxiliaryLabel210.text = L210List[i];
        // Set between AuxiliaryLabel210 and AuxiliaryLabel211, matching the field declaration
        // order.
        SysOption.text = SysOptionList[i];
        AuxiliaryLabel211.text = L211List[i];
        // ParameterItemN receives SPPNList, for N from 1 to 13.
        ParameterItem1.text = SPP1List[i];
        ParameterItem2.text = SPP2List[i];
        ParameterItem3.text = SPP3List[i];
        ParameterItem4.text = SPP4List[i];
        ParameterItem5.text = SPP5List[i];
        ParameterItem6.text = SPP6List[i];
        ParameterItem7.text = SPP7List[i];
        ParameterItem8.text = SPP8List[i];
        ParameterItem9.text = SPP9List[i];
        ParameterItem10.text = SPP10List[i];
        ParameterItem11.text = SPP11List[i];
        ParameterItem12.text = SPP12List[i];
        ParameterItem13.text = SPP13List[i];
        // Fed from GAPtext, the one list without the "List" suffix.
        GAP.text = GAPtext[i];
        SCnamePanel.text = SCnamePanelList[i];
        // Lower-case sizeFE, distinct from the SizeFE label set earlier from SizeFElist.
        sizeFE.text=sizeFEList[i];
        LoadOnPlane.text = LoadOnPlaneList[i];
        VremenN.text = VremenNList[i];
        KoefVremenN.text = KoefVremenNList[i];
        PostN.text = PostNList[i];
        KoefPostN.text = KoefPostNList[i];
        Discription.text = DiscriptionList[i];
        // Receives the same pair as the CSM label, since accurationList and CSMlist are built from
        // the same StringTable calls.
        accuration.text = accurationList[i];
        BetonOption.text = BetonOptionList[i];
        KlassVert.text = KlassVertList[i];
        KlassHor.text = KlassHorList[i];
        ArmOption.text = ArmOptionList[i];
        DiamCrack.text = DiamCrackList[i];
        ClassArm.text = ClassArmList[i];
        DimenForArm.text = DimenForArmList[i];
        MaxProc.text = MaxProcList[i];
        CrackB.text = CrackBList[i];
        KoefZapas.text = KoefZapasList[i];
        DiamFonArm.text = DiamFonArmList[i];
        ShagFonArm.text = ShagFonArmList[i];
        MinDiamVert.text = MinDiamVertList[i];
        MinDiamHor.text = MinDiamHorList[i];
        FonArm.text = FonArmList[i];
        ObrezatArm.text = ObrezatArmList[i];
        VerhArmX.text = VerhArmXList[i];
        VerhArmY.text = VerhArmYList[i];
        NizArmX.text = NizArmXList[i];
        NizArmY.text = NizArmYList[i];
        ShirinaZoni.text = ShirinaZoniList[i];
        ShagDopArm.text = ShagDopArmList[i];
        Optimazacia.text = OptimazaciaList[i];
        ClearCmartCity.text = ClearCmartCityList[i];
        StartAnalyzis.text = StartAnalyzisList[i];
        Options.text = OptionsList[i];
        SizeFEsoil.text = SizeFEsoilList[i];
        InfoSSN.text = InfoSSNList[i];
        ClearSSN.text = ClearSSNList[i];
        StartSSN.text = StartSSNList[i];
        Info2SSN.text = Info2SSNList[i];
        // GetComponent runs again on every call and returns null when the button has no
        // TooltipHandler, which makes this assignment throw. The text is only stored in the
        // component's tooltipText field; this method does not show or refresh a tooltip itself.
        TooltipButton1.GetComponent<TooltipHandler>().tooltipText = DXFlayersList[i];
        TooltipButton2.GetComponent<TooltipHandler>().tooltipText = ConcretListList[i];
        TooltipButton3.GetComponent<TooltipHandler>().tooltipText = ProtectTexstList[i];
        TooltipButton4.GetComponent<TooltipHandler>().tooltipText = VisualPropList[i];
        TooltipButton5.GetComponent<TooltipHandler>().tooltipText = ArmListList[i];
        TooltipButton6.GetComponent<TooltipHandler>().tooltipText = LoadListList[i];
        TooltipButton7.GetComponent<TooltipHandler>().tooltipText = RebarListList[i];
        TooltipButton8.GetComponent<TooltipHandler>().tooltipText = TexstListList[i];
        TooltipButton9.GetComponent<TooltipHandler>().tooltipText = VisualListList[i];
        // TooltipButton10 is the last button fed from a list not named after it. The next two use
        // lists named for their buttons.
        TooltipButton10.GetComponent<TooltipHandler>().tooltipText = FiExList[i];
        TooltipButton11.GetComponent<TooltipHandler>().tooltipText = TooltipButton11List[i];
        TooltipButton12.GetComponent<TooltipHandler>().tooltipText = TooltipButton12List[i];
    }

    /// <summary>
    /// Passed to the BinaryFormatter in Start so that resolving any type name from the file goes
    /// through BindToType. Being private and sealed, it is used only within this component.
    /// </summary>
    private sealed class IntArrayBinder : SerializationBinder
    {
        /// <summary>
        /// Ignores the assembly name and decides on the type name alone. The formatter uses the
        /// returned Type to build the object, and an exception thrown here propagates out of
        /// Deserialize and out of Start.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            // typeof(int[]).FullName is "System.Int32[]". A stream that names exactly that type
            // resolves to int[], while a name such as "System.String" or a list type falls through
            // to the throw.
            if (typeName == typeof(int[]).FullName)
                return typeof(int[]);
            // The message carries the rejected type name, so a failed load in Start reports which
            // type the file tried to create.
            throw new SerializationException(typeName);
        }
    }

}

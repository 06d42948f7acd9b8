using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Raltador.Classroom.Controls;
using Raltador.Classroom.DAL;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.Util;
using Raltador.Classroom.View;
using Raltador.Mvvm;
using Raltador.Mvvm.Command;

namespace Raltador.Classroom.ViewModel
{
    public class QuestionEditViewModel : MvvmNotify
    {
        /// <summary>
        /// Used for a new question. MultipleChoice is set first, and its setter clears all nine
        /// answer flags. Question stays null so InitCommand builds a fresh one, and Bank is kept
        /// because only the add path in SaveCommand reads it.
        /// </summary>
        public QuestionEditViewModel(QuestionBank bank)
        {
            MultipleChoice = false;
            this.Bank = bank;
            this.Question = null;
            InitCommand = new MvvmCommand(this.ExeInitCommand);
            SelectImageCommand = new MvvmCommand(this.ExeSelectImageCommand);
            SaveCommand = new MvvmCommand(this.ExeSaveCommand);
            ExitCommand = new MvvmCommand(this.ExeExitCommand);

            // Both panels start hidden; the SelectType assignment in InitCommand makes the
            // matching one visible.
            IsQuestionChoose = Visibility.Collapsed;
            IsQuestionJudge = Visibility.Collapsed;
        }

        /// <summary>
        /// Used for an existing question. Bank is not set here, and only the add path in
        /// SaveCommand reads it.
        /// </summary>
        public QuestionEditViewModel(Question question)
        {
            this.Question = question;
            // MultipleChoice must be set before InitCommand restores the correct letters, because
            // its setter clears all nine flags and would wipe them if run afterwards.
            MultipleChoice = question.MultipleChoice;
            // An empty Image turns HasImage off, and that setter also blanks ImageBase64 on the
            // question, so no encoded image is carried into the save.
            if (string.IsNullOrEmpty(this.Question.Image))
            {
                HasImage = false;
            }
            else
            {
                HasImage = true;
            }

            InitCommand = new MvvmCommand(this.ExeInitCommand);
            SelectImageCommand = new MvvmCommand(this.ExeSelectImageCommand);
            SaveCommand = new MvvmCommand(this.ExeSaveCommand);
            ExitCommand = new MvvmCommand(this.ExeExitCommand);

            IsQuestionChoose = Visibility.Collapsed;
            IsQuestionJudge = Visibility.Collapsed;
        }

        #region 属性

        public QuestionBank Bank { get; set; }

        private Question _question;

        public Question Question
        {
            get { return _question; }
            set { _question = value; RaisePropertyChanged("Question"); }
        }

        /// <summary>
        /// Filled by InitCommand with the three type labels in a fixed order.
        /// </summary>
        private ObservableCollection<string> _typeData;

        public ObservableCollection<string> TypeData
        {
            get { return _typeData; }
            set { _typeData = value; RaisePropertyChanged("TypeData"); }
        }

        private string _selectType;

        /// <summary>
        /// Each of the three type labels toggles the option panels: the first shows the choice
        /// panel, the second shows the judgment panel, and the third hides both. Any other value,
        /// including null when InitCommand finds no matching type, is stored and leaves both
        /// visibilities as they were.
        /// </summary>
        public string SelectType
        {
            get { return _selectType; }
            set
            {
                _selectType = value;

                if (value == "选择题")
                {
                    IsQuestionChoose = Visibility.Visible;
                    IsQuestionJudge = Visibility.Collapsed;
                }

                if (value == "判断题")
                {
                    IsQuestionChoose = Visibility.Collapsed;
                    IsQuestionJudge = Visibility.Visible;
                }

                if (value == "主观题")
                {
                    IsQuestionChoose = Visibility.Collapsed;
                    IsQuestionJudge = Visibility.Collapsed;
                }

                RaisePropertyChanged("SelectType");
            }
        }


        private bool _hasName;

        public bool HasName
        {
            get { return _hasName; }
            set
            {
                _hasName = value;

                RaisePropertyChanged("HasName");
            }
        }

        private bool _hasImage;

        /// <summary>
        /// Turning the image off also sets IsUseImage false and blanks Image and ImageBase64 on the
        /// current question; turning it back on does not restore them. While Question is still
        /// null, as during InitCommand for a new question, only the flags change.
        /// </summary>
        public bool HasImage
        {
            get { return _hasImage; }
            set
            {
                _hasImage = value;

                if (value)
                {
                    IsUseImage = true;
                }
                else
                {
                    IsUseImage = false;
                    if (Question != null)
                    {
                        Question.Image = string.Empty;
                        Question.ImageBase64 = string.Empty;
                    }
                }

                RaisePropertyChanged("HasImage");
            }
        }

        /// <summary>
        /// Mirrors HasImage and is written only by the HasImage setter in this class.
        /// </summary>
        private bool _isUseImage;

        public bool IsUseImage
        {
            get { return _isUseImage; }
            set { _isUseImage = value; RaisePropertyChanged("IsUseImage"); }
        }

        private string _point;

        /// <summary>
        /// The score as typed; SaveCommand parses it as decimal and refuses to save when that
        /// fails.
        /// </summary>
        public string Point
        {
            get { return _point; }
            set { _point = value; RaisePropertyChanged("Point"); }
        }

        private string _imagePath;

        /// <summary>
        /// The path bound for display: a full server address for a stored image, or a local file
        /// path after SelectImageCommand.
        /// </summary>
        public string ImagePath
        {
            get { return _imagePath; }
            set { _imagePath = value; RaisePropertyChanged("ImagePath"); }
        }

        private bool _judgmentFalse;

        /// <summary>
        /// Set only by InitCommand, when an existing question has JudgmentTrue false.
        /// </summary>
        public bool JudgmentFalse
        {
            get { return _judgmentFalse; }
            set { _judgmentFalse = value; RaisePropertyChanged("JudgmentFalse"); }
        }

        private Visibility _isQuestionChoose;

        public Visibility IsQuestionChoose
        {
            get { return _isQuestionChoose; }
            set { _isQuestionChoose = value; RaisePropertyChanged("IsQuestionChoose"); }
        }

        private Visibility _isQuestionJudge;

        public Visibility IsQuestionJudge
        {
            get { return _isQuestionJudge; }
            set { _isQuestionJudge = value; RaisePropertyChanged("IsQuestionJudge"); }
        }


        private ObservableCollection<int> _answerCountList;

        /// <summary>
        /// Holds the choices 2 to 9 for the option count, matching the cases ShowAnswerCount
        /// handles.
        /// </summary>
        public ObservableCollection<int> AnswerCountList
        {
            get { return _answerCountList; }
            set { _answerCountList = value; RaisePropertyChanged("AnswerCountList"); }
        }

        private int _answerCount;

        /// <summary>
        /// ShowAnswerCount runs before the change notice, so rows beyond the new count are already
        /// hidden and their flags cleared when bindings react.
        /// </summary>
        public int AnswerCount
        {
            get { return _answerCount; }
            set
            {
                _answerCount = value;
                ShowAnswerCount(value);
                RaisePropertyChanged("AnswerCount");
            }
        }

        private void ClearOther(string Chose)
        {
            switch (Chose)
            {
                case "A":
                    B = false;
                    C = false;
                    D = false;
                    E = false;
                    F = false;
                    G = false;
                    H = false;
                    I = false;
                    break;
                case "B":
                    A = false;
                    C = false;
                    D = false;
                    E = false;
                    F = false;
                    G = false;
                    H = false;
                    I = false;
                    break;
                case "C":
                    A = false;
                    B = false;
                    D = false;
                    E = false;
                    F = false;
                    G = false;
                    H = false;
                    I = false;
                    break;
                case "D":
                    A = false;
                    B = false;
                    C = false;
                    E = false;
                    F = false;
                    G = false;
                    H = false;
                    I = false;
                    break;
                case "E":
                    A = false;
                    B = false;
                    C = false;
                    D = false;
                    F = false;
                    G = false;
                    H = false;
                    I = false;
                    break;
                case "F":
                    A = false;
                    B = false;
                    C = false;
                    D = false;
                    E = false;
                    G = false;
                    H = false;
                    I = false;
                    break;
                case "G":
                    A = false;
                    B = false;
                    C = false;
                    D = false;
                    E = false;
                    F = false;
                    H = false;
                    I = false;
                    break;
                case "H":
                    A = false;
                    B = false;
                    C = false;
                    D = false;
                    E = false;
                    F = false;
                    G = false;
                    I = false;
                    break;
                case "I":
                    A = false;
                    B = false;
                    C = false;
                    D = false;
                    E = false;
                    F = false;
                    G = false;
                    H = false;
                    break;
            }
        }


        private void ShowAnswerCount(int count)
        {
            switch (count)
            {
                case 2:
                    A1 = Visibility.Visible;
                    A2 = Visibility.Visible;
                    A3 = Visibility.Collapsed;
                    A4 = Visibility.Collapsed;
                    A5 = Visibility.Collapsed;
                    A6 = Visibility.Collapsed;
                    A7 = Visibility.Collapsed;
                    A8 = Visibility.Collapsed;
                    A9 = Visibility.Collapsed;

                    C = false;
                    D = false;
                    E = false;
                    F = false;
                    G = false;
                    H = false;
                    I = false;
                    break;
                case 3:
                    A1 = Visibility.Visible;
                    A2 = Visibility.Visible;
                    A3 = Visibility.Visible;
                    A4 = Visibility.Collapsed;
                    A5 = Visibility.Collapsed;
                    A6 = Visibility.Collapsed;
                    A7 = Visibility.Collapsed;
                    A8 = Visibility.Collapsed;
                    A9 = Visibility.Collapsed;

                    D = false;
                    E = false;
                    F = false;
                    G = false;
                    H = false;
                    I = false;
                    break;
                case 4:
                    A1 = Visibility.Visible;
                    A2 = Visibility.Visible;
                    A3 = Visibility.Visible;
                    A4 = Visibility.Visible;
                    A5 = Visibility.Collapsed;
                    A6 = Visibility.Collapsed;
                    A7 = Visibility.Collapsed;
                    A8 = Visibility.Collapsed;
                    A9 = Visibility.Collapsed;

                    E = false;
                    F = false;
                    G = false;
                    H = false;
                    I = false;
                    break;
                case 5:
                    A1 = Visibility.Visible;
                    A2 = Visibility.Visible;
                    A3 = Visibility.Visible;
                    A4 = Visibility.Visible;
                    A5 = Visibility.Visible;
                    A6 = Visibility.Collapsed;
                    A7 = Visibility.Collapsed;
                    A8 = Visibility.Collapsed;
                    A9 = Visibility.Collapsed;

                    F = false;
                    G = false;
                    H = false;
                    I = false;
                    break;
                case 6:
                    A1 = Visibility.Visible;
                    A2 = Visibility.Visible;
                    A3 = Visibility.Visible;
                    A4 = Visibility.Visible;
                    A5 = Visibility.Visible;
                    A6 = Visibility.Visible;
                    A7 = Visibility.Collapsed;
                    A8 = Visibility.Collapsed;
                    A9 = Visibility.Collapsed;

                    G = false;
                    H = false;
                    I = false;
                    break;
                case 7:
                    A1 = Visibility.Visible;
                    A2 = Visibility.Visible;
                    A3 = Visibility.Visible;
                    A4 = Visibility.Visible;
                    A5 = Visibility.Visible;
                    A6 = Visibility.Visible;
                    A7 = Visibility.Visible;
                    A8 = Visibility.Collapsed;
                    A9 = Visibility.Collapsed;

                    H = false;
                    I = false;
                    break;
                case 8:
                    A1 = Visibility.Visible;
                    A2 = Visibility.Visible;
                    A3 = Visibility.Visible;
                    A4 = Visibility.Visible;
                    A5 = Visibility.Visible;
                    A6 = Visibility.Visible;
                    A7 = Visibility.Visible;
                    A8 = Visibility.Visible;
                    A9 = Visibility.Collapsed;
                    I = false;
                    break;
                case 9:
                    A1 = Visibility.Visible;
                    A2 = Visibility.Visible;
                    A3 = Visibility.Visible;
                    A4 = Visibility.Visible;
                    A5 = Visibility.Visible;
                    A6 = Visibility.Visible;
                    A7 = Visibility.Visible;
                    A8 = Visibility.Visible;
                    A9 = Visibility.Visible;
                    break;

            }
        }


        private bool _MultipleChoice;

        /// <summary>
        /// Any switch between single and multiple choice clears all nine flags. This keeps a
        /// multiple selection from surviving into single-choice mode, where at most one flag may be
        /// true.
        /// </summary>
        public bool MultipleChoice
        {
            get { return _MultipleChoice; }
            set
            {
                _MultipleChoice = value;

                A = false;
                B = false;
                C = false;
                D = false;
                E = false;
                F = false;
                G = false;
                H = false;
                I = false;

                RaisePropertyChanged("MultipleChoice");
            }
        }

        private bool _a;

        public bool A
        {
            get { return _a; }
            set
            {
                _a = value;
                if (value)
                {
                    if (!MultipleChoice)
                        ClearOther("A");
                }
                RaisePropertyChanged("A");
            }
        }
        private bool _b;

        public bool B
        {
            get { return _b; }
            set
            {
                _b = value;
                if (value)
                {
                    if (!MultipleChoice)
                        ClearOther("B");
                }
                RaisePropertyChanged("B");
            }
        }
        private bool _c;

        public bool C
        {
            get { return _c; }
            set
            {
                _c = value;
                if (value)
                {
                    if (!MultipleChoice)
                        ClearOther("C");
                }
                RaisePropertyChanged("C");
            }
        }
        private bool _d;

        public bool D
        {
            get { return _d; }
            set
            {
                _d = value;
                if (value)
                {
                    if (!MultipleChoice)
                        ClearOther("D");
                }
                RaisePropertyChanged("D");
            }
        }
        private bool _e;

        public bool E
        {
            get { return _e; }
            set
            {
                _e = value;
                if (value)
                {
                    if (!MultipleChoice)
                        ClearOther("E");
                }
                RaisePropertyChanged("E");
            }
        }
        private bool _f;

        public bool F
        {
            get { return _f; }
            set
            {
                _f = value;
                if (value)
                {
                    if (!MultipleChoice)
                        ClearOther("F");
                }
                RaisePropertyChanged("F");
            }
        }
        private bool _g;

        public bool G
        {
            get { return _g; }
            set
            {
                _g = value;
                if (value)
                {
                    if (!MultipleChoice)
                        ClearOther("G");
                }
                RaisePropertyChanged("G");
            }
        }
        private bool _h;

        public bool H
        {
            get { return _h; }
            set
            {
                _h = value;
                if (value)
                {
                    if (!MultipleChoice)
                        ClearOther("H");
                }
                RaisePropertyChanged("H");
            }
        }
        private bool _i;

        public bool I
        {
            get { return _i; }
            set
            {
                _i = value;
                if (value)
                {
                    if (!MultipleChoice)
                        ClearOther("I");
                }
                RaisePropertyChanged("I");
            }
        }

        private Visibility _A1;

        /// <summary>
        /// Visibility of option row 1; A1 to A9 are written only by ShowAnswerCount.
        /// </summary>
        public Visibility A1
        {
            get { return _A1; }
            set { _A1 = value; RaisePropertyChanged("A1"); }
        }

        private Visibility _A2;

        public Visibility A2
        {
            get { return _A2; }
            set { _A2 = value; RaisePropertyChanged("A2"); }
        }

        private Visibility _A3;

        public Visibility A3
        {
            get { return _A3; }
            set { _A3 = value; RaisePropertyChanged("A3"); }
        }

        private Visibility _A4;

        public Visibility A4
        {
            get { return _A4; }
            set { _A4 = value; RaisePropertyChanged("A4"); }
        }

        private Visibility _A5;

        public Visibility A5
        {
            get { return _A5; }
            set { _A5 = value; RaisePropertyChanged("A5"); }
        }

        private Visibility _A6;

        public Visibility A6
        {
            get { return _A6; }
            set { _A6 = value; RaisePropertyChanged("A6"); }
        }

        private Visibility _A7;

        public Visibility A7
        {
            get { return _A7; }
            set { _A7 = value; RaisePropertyChanged("A7"); }
        }

        private Visibility _A8;

        public Visibility A8
        {
            get { return _A8; }
            set { _A8 = value; RaisePropertyChanged("A8"); }
        }

        private Visibility _A9;

        public Visibility A9
        {
            get { return _A9; }
            set { _A9 = value; RaisePropertyChanged("A9"); }
        }



        #endregion

        #region InitCommand

        public MvvmCommand InitCommand { get; private set; }

        /// <summary>
        /// The count list is built on the calling thread. The rest runs on a background task and
        /// either sets defaults for a new question or loads the existing one into the bound
        /// properties.
        /// </summary>
        private async void ExeInitCommand()
        {
            List<int> intlist = new List<int>();
            ///2~9个选项
            for (int i = 2; i < 10; i++)
            {
                intlist.Add(i);
            }
            AnswerCountList = new ObservableCollection<int>(intlist);

            await Task.Factory.StartNew(() =>
            {
                if (Question == null)
                {
                    AnswerCount = 4;
                    // Runs while Question is still null, so the setter's null check skips blanking
                    // the image fields.
                    HasImage = true;
                    // SaveCommand decides between add and update by Id, so a new question takes
                    // the add path as long as its Id is 0.
                    Question = new Question();
                    Question.JudgmentTrue = true;

                    List<string> strlist = new List<string>();
                    strlist.Add("选择题");
                    strlist.Add("判断题");
                    strlist.Add("主观题");
                    TypeData = new ObservableCollection<string>(strlist);
                    // Selecting the first label also shows the choice panel through the SelectType
                    // setter.
                    SelectType = TypeData[0];
                }
                else
                {
                    if (!string.IsNullOrEmpty(Question.Image))
                    {
                        // ImagePath gets a full address for display, while Question.Image keeps
                        // the relative path, which is saved back unchanged unless a new image is
                        // picked.
                        ImagePath = Global.Url + Question.Image;
                    }
                    // TryParse in SaveCommand reads this text back with the same current culture
                    // that ToString used here.
                    Point = Question.Point.ToString();
                    if (!Question.JudgmentTrue)
                    {
                        JudgmentFalse = true;
                    }

                    // The count is set before the letters are restored because ShowAnswerCount
                    // clears flags beyond the count. A stored count of 0 falls back to 4.
                    if (Question.AnswerCount != 0)
                    {
                        AnswerCount = Question.AnswerCount;
                    }
                    else
                    {
                        AnswerCount = 4;
                    }
                    // ChooseTrue is the comma-joined form that SaveCommand writes: "A,C" splits
                    // into A and C and sets both. An empty ChooseTrue, as saved for the other two
                    // types, splits into one empty entry that matches no case. In single-choice
                    // mode, a later letter clears the earlier ones.
                    string[] chose = Question.ChooseTrue.Split(',');

                    for (int i = 0; i < chose.Length; i++)
                    {
                        switch (chose[i])
                        {
                            case "A":
                                A = true;
                                break;
                            case "B":
                                B = true;
                                break;
                            case "C":
                                C = true;
                                break;
                            case "D":
                                D = true;
                                break;
                            case "E":
                                E = true;
                                break;
                            case "F":
                                F = true;
                                break;
                            case "G":
                                G = true;
                                break;
                            case "H":
                                H = true;
                                break;
                            case "I":
                                I = true;
                                break;
                        }
                    }

                    List<string> typelist = new List<string>();
                    typelist.Add("选择题");
                    typelist.Add("判断题");
                    typelist.Add("主观题");
                    TypeData = new ObservableCollection<string>(typelist);
                    // Find returns null when the stored Type is none of the three labels.
                    // SelectType is then null, and SaveCommand stops with its type warning.
                    SelectType = TypeData.ToList().Find((e) => { return e == Question.Type; });

                }
            });
        }

        #endregion

        #region SelectImageCommand

        public MvvmCommand SelectImageCommand { get; private set; }

        /// <summary>
        /// On OK, both Question.Image and ImagePath receive the full local file path, and
        /// ImageBase64 receives a Base64 thumbnail built by ImageUtil.GetThumbnail. A cancelled
        /// dialog leaves everything as it was.
        /// </summary>
        private void ExeSelectImageCommand()
        {
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();

            ///桌面目录
            string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);

            dialog.InitialDirectory = desktopPath + "\\";

            // The filter is made of label and pattern pairs separated by bars; FilterIndex is
            // 1-based, so 1 selects the image pair.
            dialog.Filter = "图像文件|*.png;*.jpg;*.bmp;*gif|所有文件|*.*";
            dialog.RestoreDirectory = true;
            dialog.FilterIndex = 1;

            System.Windows.Forms.DialogResult result = dialog.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                Question.Image = ImagePath = dialog.FileName;
                Question.ImageBase64 = Convert.ToBase64String(ImageUtil.GetThumbnail(dialog.FileName, 0.8));
            }
        }

        #endregion

        #region SaveCommand

        public MvvmCommand SaveCommand { get; private set; }

        /// <summary>
        /// Checks run in order: a type must be chosen, a choice question needs at least one correct
        /// letter, and Point must parse as decimal. Each failure shows a warning and returns
        /// without posting. Fields written before a later check fails, such as ChooseTrue and Type,
        /// stay changed on the Question object.
        /// </summary>
        private async void ExeSaveCommand()
        {
            if (string.IsNullOrEmpty(SelectType))
            {
                MessageBox.Show("请选择题目类型!", "系统提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            if (SelectType == "选择题")
            {
                // AnswerCount and MultipleChoice are copied only for the choice type; the other
                // types keep whatever values the question already had.
                Question.AnswerCount = AnswerCount;
                Question.MultipleChoice = MultipleChoice;
                string trueAnswer = string.Empty;
                if (A)
                {
                    trueAnswer += "A,";
                }
                if (B)
                {
                    trueAnswer += "B,";
                }
                if (C)
                {
                    trueAnswer += "C,";
                }
                if (D)
                {
                    trueAnswer += "D,";
                }
                if (E)
                {
                    trueAnswer += "E,";
                }
                if (F)
                {
                    trueAnswer += "F,";
                }
                if (G)
                {
                    trueAnswer += "G,";
                }
                if (H)
                {
                    trueAnswer += "H,";
                }
                if (I)
                {
                    trueAnswer += "I,";
                }
                // Empty text means no flag was checked.
                if (!string.IsNullOrEmpty(trueAnswer))
                {
                    trueAnswer = trueAnswer.Substring(0, trueAnswer.Length - 1);
                }
                else
                {
                    MessageBox.Show("请选择正解!", "系统提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                Question.ChooseTrue = trueAnswer;
            }

            // The second and third labels carry no letter answers, so ChooseTrue is emptied;
            // JudgmentTrue is left as the question holds it.
            if (SelectType == "判断题")
            {
                Question.ChooseTrue = "";
            }

            if (SelectType == "主观题")
            {
                Question.ChooseTrue = "";
            }

            Question.Type = SelectType;

            decimal point = default(decimal);
            // Empty or null text fails to parse and blocks the save.
            bool resultdecimal = decimal.TryParse(Point, out point);
            if (!resultdecimal)
            {
                MessageBox.Show("请填写正确分值!", "系统提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            Question.Point = point;

            // An Id of 0 means the question is not yet stored, so it is added under Bank; any
            // other Id updates the existing row.
            if (Question.Id == 0)
            {
                // A non-modal mask Alert covers the dialog while the request runs on a background
                // task, and it is closed once the task completes.
                Alert view = new Alert(new MaskView());
                view.Show();

                bool result = false;
                await Task.Factory.StartNew(() =>
                {
                    // Bank is attached only here; the update path sends the question as loaded.
                    Question.QuestionBank = Bank;
                    result = HttpUtil.Post<bool>("db/addqustion", Question);
                });
                view.Close();
                // DialogResult true on the hosting Alert tells the opener that the save succeeded.
                if (result)
                {
                    (QuestionEditView.View.Tag as Alert).DialogResult = true;
                    (QuestionEditView.View.Tag as Alert).Close();
                }
                else
                {
                    // Returning here keeps the dialog and its entered values open so the user can
                    // retry.
                    MessageBox.Show("编辑失败!", "系统提示", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
            else
            {
                // Same flow as the add path, but it posts to the update endpoint without attaching
                // Bank.
                Alert view = new Alert(new MaskView());
                view.Show();
                bool result = false;
                await Task.Factory.StartNew(() =>
                {
                    result = HttpUtil.Post<bool>("db/updatequstion", Question);
                });
                view.Close();
                if (result)
                {
                    (QuestionEditView.View.Tag as Alert).DialogResult = true;
                    (QuestionEditView.View.Tag as Alert).Close();
                }
                else
                {
                    MessageBox.Show("编辑失败!", "系统提示", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }

        }

        #endregion

        #region ExitCommand

        public MvvmCommand ExitCommand { get; private set; }

        /// <summary>
        /// Closes the hosting Alert with DialogResult false, so the opener can tell a cancel apart
        /// from a successful save.
        /// </summary>
        private void ExeExitCommand()
        {
            (QuestionEditView.View.Tag as Alert).DialogResult = false;
            (QuestionEditView.View.Tag as Alert).Close();
        }

        #endregion
    }
}

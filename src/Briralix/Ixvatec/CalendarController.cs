/*
 * Drives a month-view calendar of daily images and a generic scrolling list that builds item views
 * from a keyed collection. CalendarController clones one template cell into a fixed 6×7 grid,
 * fills each month from the loaded images, colours each cell by the image's progress, and resizes
 * its container to the number of week rows in use. A cell click passes through the controller's
 * EvClicked to OpenDailyImage, which may show a paid banner before loading the viewer. Show, Hide
 * and OnListScrolled share the closed flag and the computed height to collapse or expand the month
 * panel as an outer list scrolls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Briralix.Localization;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Briralix.Ixvatec
{
    public class CalendarController : MonoBehaviour
    {
        public List<CalendarDateItem> _dateItems = new List<CalendarDateItem>();
        public List<Text> _dayLabels = new List<Text>();

        public Action<float> EvSizeChanged;
        public Action<DateTime> EvClicked;

        private const int _totalDateNum = 42;

        public GameObject openCalendarButton;
        public Button nextMonthButton;
        public Button prevMonthButton;
        public RectTransform daysRT;
        public RectTransform monthContainerRT;
        public GridLayoutGroup grid;
        public float paddingBottom;
        public Text _yearNumText;
        public Text _monthNumText;
        public UIRectTransformTweenScale sizeTween;
        public Image monthBG;
        public Color incompleteMonthColor;
        public Color completeMonthColor;

        public CalendarDateItem _item;

        private bool closed;
        private float height;
        private DateTime _dateTime;
        private DateTime _minDate;
        private DateTime _maxDate;
        private List<ImageModel> images = new List<ImageModel>();
        private ImageModel[] monthImages = new ImageModel[32];

        public float Height { get { return height; } }
        public float VisibleHeight { get { return monthContainerRT.sizeDelta.y; } }
        public bool Opened { get { return !closed; } }

        [Inject]
        private readonly RuntimeGameConfig _runtimeGameConfig;



        private void Awake()
        {
            nextMonthButton.onClick.AddListener(MonthNext);
            prevMonthButton.onClick.AddListener(MonthPrev);

            // The serialized template becomes cell 1 and 41 clones are added beside it under the
            // same parent, named Item2 to Item42, so CreateCalendar can index 42 cells directly.
            _dateItems.Clear();
            _dateItems.Add(_item);
            _item.EvClicked += OnDateItemClick;
            for (var i = 1; i < _totalDateNum; i++)
            {
                var item = Instantiate(_item, _item.transform.parent);
                item.EvClicked += OnDateItemClick;
                item.name = "Item" + (i + 1);

                _dateItems.Add(item);
            }

            // Before SetData runs, the view opens on the current month, with the lower bound at
            // year 1.
            _dateTime = DateTime.Now;
            _minDate = new DateTime(1,1,1);

            SetDays();
            CreateCalendar();

            // Hide then Show forces the container to the height just computed and hides the open
            // button, whatever state the scene began in.
            closed = false;
            Hide();
            Show();
        }

        private void Start()
        {
            EvClicked += OpenDailyImage;
            // The dictionary's value order becomes the image list order, and SetData reads its
            // first and last entries as the date bounds.
            SetData(_runtimeGameConfig.DailyImages.Values.ToList());
        }

        // The owner of the calendar's days: a day opens its daily picture (a locked one after the paid banner).
        private void OpenDailyImage(DateTime date)
        {
            // Expects a date that belongs to one of the loaded images.
            var image = images.First(i => i.DailyDate == date);
            if (_runtimeGameConfig.IsPremium(image) && !IAPManager.Instance.HasSubscription())
            {
                // After a successful purchase the method calls itself again, so the premium and
                // subscription check runs once more before the image opens.
                UIPaidBannerManager.Instance.OpenBanner(result => { if (result) OpenDailyImage(date); }, GameEnums.BannerPlacements.premium_image);
                return;
            }

            AnalyticsManager.LogDailyOpened();
            RuntimeGameConfig.DailyDate = date;
            // An image the config reports as in progress is continued, and any other is opened for
            // fresh colouring.
            RuntimeGameConfig.ImageColoringMode = _runtimeGameConfig.IsImageInprogress(image.Key)
                ? GameEnums.ImageColoringMode.Continue
                : GameEnums.ImageColoringMode.Coloring;
            SceneLoader.Instance.LoadViewer(image.Key, !IAPManager.Instance.HasSubscription(), "daily");
        }

        public void SetData(List<ImageModel> images)
        {
            if (images.Count == 0)
            {
                return;
            }

            // The list is read as newest first: the last entry's date becomes the earliest month
            // reachable and the first entry's date the latest.
            SetResctrictions(images.Last().DailyDate, images.First().DailyDate);

            this.images = images;
            CreateCalendar();

            closed = false;
            Hide();
            Show();
        }

        public void SetDate(DateTime date)
        {
            _dateTime = date;
            CreateCalendar();
        }

        /// <summary>
        /// Returns early unless the panel is closed, so repeated calls do not restart the tween.
        /// </summary>
        public void Show(bool withAnimation = false)
        {
            if (!closed)
            {
                return;
            }

            closed = false;

            if (withAnimation)
            {
                sizeTween.SetFinishValue(new Vector2(monthContainerRT.sizeDelta.x, height));
                sizeTween.Reset();
                sizeTween.Play(true, null, () =>
                                            {
                                                closed = false;
                                                openCalendarButton.SetActive(false);
                                            });
            }
            else
            {
                monthContainerRT.sizeDelta = new Vector2(monthContainerRT.sizeDelta.x, height);
            }
            openCalendarButton.SetActive(false);
        }

        /// <summary>
        /// Mirrors Show: collapses the container to paddingBottom and shows the open button, with
        /// the same guard on the closed flag.
        /// </summary>
        public void Hide(bool withAnimation = false)
        {
            if (closed)
            {
                return;
            }

            closed = true;

            if (withAnimation)
            {
                sizeTween.SetFinishValue(new Vector2(monthContainerRT.sizeDelta.x, paddingBottom));
                sizeTween.Reset();
                sizeTween.Play(true, null, () =>
                                            {
                                                closed = true;
                                                openCalendarButton.SetActive(true);
                                            });
            }
            else
            {
                monthContainerRT.sizeDelta = new Vector2(monthContainerRT.sizeDelta.x, paddingBottom);
            }
            openCalendarButton.SetActive(true);
        }

        public void MonthPrev()
        {
            // Stops at the earliest allowed month, and at DateTime.MinValue or MaxValue, where
            // AddMonths would go out of range.
            if (_dateTime.Year == _minDate.Year && _dateTime.Month == _minDate.Month || _dateTime == DateTime.MinValue || _dateTime == DateTime.MaxValue)
            {
                return;
            }
            _dateTime = _dateTime.AddMonths(-1);
            CreateCalendar();
        }

        public void MonthNext()
        {
            if (_dateTime.Year == _maxDate.Year && _dateTime.Month == _maxDate.Month || _dateTime == DateTime.MinValue || _dateTime == DateTime.MaxValue)
            {
                return;
            }
            _dateTime = _dateTime.AddMonths(1);
            CreateCalendar();
        }

        protected void OnDateItemClick(DateTime date)
        {
            AdvancedMethods.SafeInvoke(EvClicked, date);
        }

        protected void SetDays()
        {
            // FirstDayOfWeek is a DayOfWeek where Sunday is 0, so with a Monday-first culture (1)
            // label 0 reads day_1 and label 6 reads day_0.
            int startWeekIndex = (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            for (int i = 0; i < _dayLabels.Count; i++)
            {
                string id = string.Format("day_{0}", (i + startWeekIndex) % 7);
                _dayLabels[i].text = LocalizationManager.GetValue(id);
            }
        }

        protected void SetResctrictions(DateTime minDate, DateTime maxDate)
        {
            _minDate = minDate;
            _maxDate = maxDate;
        }

        private void CreateCalendar()
        {
            bool isComplete = true;
            PrepareMonthImages();
            int usedCellCount = _totalDateNum;
            // Steps back to day 1 of the shown month: 17 March minus 16 days gives 1 March.
            DateTime startDate = _dateTime.AddDays(-(_dateTime.Day - 1));
            // Number of blank cells before day 1. For a month starting on Wednesday (3) in a
            // Monday-first culture (1) this gives 2, and a month starting on Sunday (0) there
            // gives -1, which becomes 6.
            int firstDayIndex = (int)startDate.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            if (firstDayIndex < 0)
            {
                firstDayIndex += 7;
            }

            int dayOfMonth = 1;
            // Cells before firstDayIndex keep their GameObject active but hide their text and
            // background, so they still take up grid space and count toward the row total. Cells
            // after the last day are deactivated and taken off usedCellCount.
            for (int i = 0; i < _totalDateNum; i++)
            {
                _dateItems[i].gameObject.SetActive(true);
                if (i >= firstDayIndex)
                {
                    var itemDate = startDate.AddDays(dayOfMonth - 1);
                    _dateItems[i].SetActive(true);
                    if (itemDate.Month == startDate.Month)
                    {
                        // monthImages is indexed by day of month, so a day with no image is shown
                        // as unavailable and stores no date.
                        if (monthImages[dayOfMonth] == null)
                        {
                            _dateItems[i].SetData(dayOfMonth, CalendarDateItem.States.unavailable);
                        }
                        else if (monthImages[dayOfMonth].Premium)
                        {
                            _dateItems[i].SetData(monthImages[dayOfMonth].DailyDate, CalendarDateItem.States.locked);
                        }
                        else if (_runtimeGameConfig.IsImageCompleted(monthImages[dayOfMonth].Key))
                        {
                            _dateItems[i].SetData(monthImages[dayOfMonth].DailyDate, CalendarDateItem.States.finished);
                        }
                        else if (_runtimeGameConfig.IsImageInprogress(monthImages[dayOfMonth].Key))
                        {
                            _dateItems[i].SetData(monthImages[dayOfMonth].DailyDate, CalendarDateItem.States.started);
                            // Only started or unlocked days clear isComplete, so a month with no
                            // images, or only locked and finished ones, takes completeMonthColor.
                            isComplete = false;
                        }
                        else
                        {
                            _dateItems[i].SetData(monthImages[dayOfMonth].DailyDate, CalendarDateItem.States.unlocked);
                            isComplete = false;
                        }

                        dayOfMonth++;
                    }
                    else
                    {
                        _dateItems[i].gameObject.SetActive(false);
                        usedCellCount--;
                    }
                }
                else
                {
                    _dateItems[i].SetActive(false);
                }
            }

            monthBG.color = isComplete ? completeMonthColor : incompleteMonthColor;

            // Example: a 30-day month with 2 leading blanks fills cells 0–31 and drops 10, leaving
            // 32 cells, which rounds up to 5 week rows.
            UpdateSize(Mathf.CeilToInt((float)usedCellCount / 7f));

            if (_yearNumText != null)
            {
                _yearNumText.text = _dateTime.Year.ToString();
            }
            if (_monthNumText != null)
            {
                _monthNumText.text = LocalizationManager.GetValue(GetMonthName(_dateTime.Month));
            }

            UpdateMonthButtons();
        }

        protected void PrepareMonthImages()
        {
            // Cleared first so days from the previous month do not carry over; index 0 is never
            // filled because days start at 1.
            for (int i = 0; i < monthImages.Length; i++)
            {
                monthImages[i] = null;
            }

            var currentMonthImages = images.Where(i => i.DailyDate.Year == _dateTime.Year && i.DailyDate.Month == _dateTime.Month).ToList();
            foreach(var image in currentMonthImages)
            {
                monthImages[image.DailyDate.Day] = image;
            }
        }

        protected string GetMonthName(int month)
        {
            // Pads to two digits to form the localization key: 3 gives month_03 and 11 gives
            // month_11.
            if (month < 10)
            {
                return "month_0" + month;
            }
            return "month_" + month;
        }

        protected void UpdateSize(int visibleWeeksAmount)
        {
            var oldHeight = height;

            // Height is the weekday header plus one grid cell per week row plus the bottom
            // padding.
            height = daysRT.rect.height + visibleWeeksAmount * grid.cellSize.y + paddingBottom;

            // The container is resized only when open and still at its previous full height, so a
            // panel the user has partly collapsed by scrolling is not pushed back open.
            if (Opened && oldHeight == monthContainerRT.sizeDelta.y)
            {
                monthContainerRT.sizeDelta = new Vector2(monthContainerRT.sizeDelta.x, height);
            }

            AdvancedMethods.SafeInvoke(EvSizeChanged, height);
        }

        protected void UpdateMonthButtons()
        {
            // Each arrow is hidden on the bound month, matching the guards in MonthPrev and
            // MonthNext.
            prevMonthButton.gameObject.SetActive(!(_dateTime.Year == _minDate.Year && _dateTime.Month == _minDate.Month));
            nextMonthButton.gameObject.SetActive(!(_dateTime.Year == _maxDate.Year && _dateTime.Month == _maxDate.Month));
        }

        /// <summary>
        /// While open, delta changes the container height within [paddingBottom, height]. At the
        /// top of the list (position 0 or less) it snaps to full height, and within 5 units of
        /// paddingBottom it closes without animation.
        /// </summary>
        public void OnListScrolled(float delta, float containerPosition)
        {
            if (!closed)
            {
                float monthContainerHeight = monthContainerRT.sizeDelta.y;

                monthContainerHeight += delta;
                monthContainerHeight = Mathf.Clamp(monthContainerHeight, paddingBottom, height);

                if (containerPosition <= 0)
                {
                    monthContainerHeight = height;
                }

                monthContainerRT.sizeDelta = new Vector2(monthContainerRT.sizeDelta.x, monthContainerHeight);

                if (monthContainerHeight <= paddingBottom + 5)
                {
                    Hide();
                }
            }
            else if (closed && containerPosition < (height - paddingBottom) * 0.9f && containerPosition >= -0.01f)
            {
                monthContainerRT.sizeDelta = new Vector2(monthContainerRT.sizeDelta.x, Mathf.Clamp(height - containerPosition, paddingBottom, height));
                closed = false;
                openCalendarButton.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Класс, описывающий поведение ячейки в календаре
    /// </summary>
    public class CalendarDateItem : MonoBehaviour
    {
        /// <summary>
        /// Each value is used as an index into stateParams, so that list must hold one entry per
        /// state, in this order.
        /// </summary>
        public enum States
        {
            unlocked = 0,
            started = 1,
            finished = 2,
            locked = 3,
            unavailable = 4
        }

        [Serializable]
        public class StateParams
        {
            public string name;
            public Sprite sprite;
            public Color spriteColor;
            public Color textColor;
        }

        public Action<DateTime> EvClicked;
        [SerializeField]
        protected List<StateParams> stateParams = new List<StateParams>();
        [SerializeField]
        protected Text date;
        [SerializeField]
        protected Image bg;
        [SerializeField]
        protected Button _button;

        private DateTime itemDate;
        private States state;

        private void Awake()
        {
            _button.onClick.AddListener(OnDateItemClick);
        }

        private void OnDateItemClick()
        {
            // Unavailable cells ignore clicks. Locked cells still raise EvClicked, and the premium
            // check happens in the listener.
            if (state == States.unavailable)
            {
                return;
            }

            AdvancedMethods.SafeInvoke(EvClicked, itemDate);
        }

        public void SetActive(bool value)
        {
            date.gameObject.SetActive(value);
            bg.gameObject.SetActive(value);
        }

        public void SetData(DateTime date, States state)
        {
            itemDate = date;
            SetData(itemDate.Day, state);
        }

        /// <summary>
        /// Resets the cell to visible and applies the sprite and colours of the given state. When
        /// this overload is called on its own, the date stored by the last DateTime overload is
        /// left as it was.
        /// </summary>
        public void SetData(int day, States state)
        {
            this.state = state;
            gameObject.SetActive(true);
            SetActive(true);
            date.text = day.ToString();
            bg.sprite = stateParams[(int)state].sprite;
            bg.color = stateParams[(int)state].spriteColor;
            date.color = stateParams[(int)state].textColor;
        }
    }
}

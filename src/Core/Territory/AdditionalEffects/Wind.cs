using System.Collections;
using UnityEngine;

namespace Core.Territory.AdditionalEffects
{
    /// <summary>
    /// Applies wind to a rectangle of cells by calling UseItem on each item a cell reports.
    /// </summary>
    public class Wind
    {
        public Wind(IGridNode[,] islandGrid)
        {
            grid = islandGrid;
        }

        /// <summary>
        /// The start is truncated to int, then windArea.x by windArea.y cells are visited. There is
        /// skipping of cells beyond the far grid edges. For example, start (30.7, 30) with area 20 covers x 30 to 49.
        /// </summary>
        public void MakeWind(Vector2 startPoint, Area windArea)
        {
            int startX = (int)startPoint.x;//X координата
            int startY = (int)startPoint.y;//Y координата

            for (int x = startX; x < (startX + windArea.x) && x < grid.GetLength(0); x++)//Находим ячейку x
            {
                for (int y = startY; y < (startY + windArea.y) && y < grid.GetLength(1); y++)//Находим ячейку y в ячейке x
                {
                    IGridItem[] gridItems = grid[x, y].GetItems();//Получаем что там есть
                    foreach (IGridItem grindItem in gridItems)//вынимаем все объекты из ячейки
                    {
                        grindItem.UseItem();//и обрабатываем их
                    }
                }
            }
        }

        private IGridNode[,] grid;
    }

	/// <summary>
	/// Base for wind-reactive items. UseItem only forwards to MakeWind, so subclasses override
	/// MakeWind alone.
	/// </summary>
	public class AbstractWindObject : IWindIObject, IGridItem
	{
        //Конструктор
		public AbstractWindObject() { }

        //В какой-то степени, это дополнительный слой от IGridItem.UseItem()
        public void UseItem()
        {
			MakeWind(); 
        }

        //Виртуальная фнкция, 
        //её нужно перегрузить
        //В ней описано преобразование и реакция объекта на обдувание 
        public virtual void MakeWind()
        {
			Debug.Log("Make Wind");
        }
    }

    /// <summary>
    /// Sways a GameObject with a punch rotation of random angle, direction and duration.
    /// </summary>
    public class WindUnit : AbstractWindObject
    {
        //===== Максимальный и минимальный угол поворота =====
        private float ANGLE_MIN_ROTATE = 7; //Если меняем - ставим по нужно угол наклона
        private float ANGLE_MAX_ROTATE = 12;

        //===== Максимальное и минимальное время вращения =====
        private readonly float ROTATE_TIME_MIN = 1.75f;
        private readonly float ROTATE_TIME_MAX = 3;
        private float curTime;

        //===========================
        GameObject unit;//игровой объект
        float height;//Его высота
        //===========================

        //Конструктор
        public WindUnit(GameObject unit) => this.unit = unit;

        public override void MakeWind()
        {
            base.MakeWind();
            // Without a SpriteRenderer this only logs an error, and the tween below still runs.
            CalculateUnitHeight();
            MakeTween();
        }

        private void CalculateUnitHeight()
        {
            SpriteRenderer sp = unit.GetComponent<SpriteRenderer>();
            if (sp == null)
            {
                Debug.LogError("Object don't have sprite or sprite component");
                return;
            }

            height = sp.sprite.rect.height;
        }

        private void MakeTween()
        {
            RotateResource(unit);
        }

        /// <summary>
        /// Стоковая функция анимации
        /// </summary>
        private void RotateResource(GameObject go)
        {
            Hashtable animationParameters = new Hashtable();

            // Float Random.Range includes both ends, giving 7 to 12 degrees. Int Range(0, 2) gives
            // 0 or 1, so 9.3 becomes -9.3 half the time.
            float angle = Random.Range(ANGLE_MIN_ROTATE, ANGLE_MAX_ROTATE);
            int sign = Random.Range(0, 2);
            angle = sign == 0 ? angle : -angle;

            // Duration in seconds, from 1.75 to 3.
            float time = Random.Range(ROTATE_TIME_MIN, ROTATE_TIME_MAX);
            curTime = time;

            animationParameters.Add("z", angle);
            // False makes the punch rotate about world z rather than local z.
            animationParameters.Add("islocal", false);
            animationParameters.Add("time", time);
            animationParameters.Add("easetype", iTween.EaseType.easeInOutElastic);

            iTween.PunchRotation(go, animationParameters);
        }
    }
}

using System;

    /// <summary>
    /// One counter update for AddToStat; key fields become parts of the JSON path.
    /// </summary>
    public class StatData
    {
        // Тип конкретной статистики
        public StatisticType StatType { get; set; }
        // Ид дочернего статистического объекта для поиска в JSON. Выступает в качестве ключа
        public string Controller { get; set; }
        // Необходимая другая логическое действие. Выступает в качестве ключа
        public string Action { get; set; }
        // Ид объекта  конкретной статистики
        public string Sid { get; set; }
        // Количество, на которое увеличивается статистика
        public int CountStat { get; set; }
    }

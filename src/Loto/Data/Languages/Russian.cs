/*
 * Holds the Russian translation for each '*'-prefixed text key. TextManager.LoadLanguage picks
 * this table for every language other than English, and GetString looks keys up in it. When a key
 * is absent, GetString shows the key without its '*'. Some values begin or end with a space, so
 * they read as pieces placed next to other text rather than as whole sentences.
 */
using System.Collections.Generic;

namespace Loto.Data.Languages
{
    /// <summary>
    /// Russian texts of the keys the code uses.
    /// </summary>
    internal static class Russian
    {
        /// <summary>
        /// The collection initializer calls Add for every pair, so a repeated key throws while the
        /// class initializes, which leaves the whole table and the Russian language unusable.
        /// Lookups use the default string comparer, which is ordinal and case-sensitive. A scene
        /// text must therefore match a key exactly, including punctuation such as the typographic
        /// apostrophe in "*It’s great!" and the trailing dots and question marks; otherwise
        /// GetString shows the bare key. Because the field is static readonly, the reference cannot
        /// be replaced, but the dictionary's contents can still change at run time.
        /// </summary>
        public static readonly Dictionary<string, string> Texts = new Dictionary<string, string>
        {
            { "*After purchasing any amount of coins, all ads will be removed", "После покупки любого количества монет вся реклама будет отключена" },
            { "*AlreadyPlaying", "Уже играет" },
            { "*Autoplace token special ability will place tokens on the next revealed number (if exists)", "Способность «Автофишка» поставит фишку на следующее выпавшее число (если оно есть)" },
            { "*BuyTicket?", "Купить билет?" },
            { "*ByWinning0", " за первый закрытый ряд" },
            { "*ByWinning1", " за второй закрытый ряд" },
            { "*ByWinning2", " за полностью закрытый билет" },
            { "*ByWinning4Ticket", " за победу с четвёртым билетом" },
            { "*COINS", "МОНЕТЫ" },
            { "*Cancel", "Отмена" },
            { "*Chest", "Сундук" },
            { "*Classic", "Классика" },
            { "*Creating room...", "Создание комнаты..." },
            { "*Day", "День" },
            { "*Do you really want to exit?", "Вы действительно хотите выйти?" },
            { "*Enjoying playing Loto?", "Нравится играть в Лото?" },
            { "*Exit", "Выход" },
            { "*Failed to create room", "Не удалось создать комнату" },
            { "*Feedback email", "Пожалуйста, напишите нам по электронной почте, что улучшить" },
            { "*Great! Can you let others know and give us a review?", "Отлично! Расскажете другим и оставите отзыв?" },
            { "*Invite", "Пригласить" },
            { "*It’s great!", "Отлично!" },
            { "*JUST DO IT!", "ПРОСТО СДЕЛАЙ ЭТО!" },
            { "*Joining room...", "Вход в комнату..." },
            { "*LetsPlayLoto!", "Давай сыграем в Лото!" },
            { "*Menu", "Меню" },
            { "*No thanks", "Нет, спасибо" },
            { "*Not so much", "Не очень" },
            { "*NotEnoughSpaceInventory.ExitAnyway?", "В инвентаре нет места. Всё равно выйти?" },
            { "*Now", "Сейчас" },
            { "*Off", "Выкл" },
            { "*Ok", "Ок" },
            { "*On", "Вкл" },
            { "*Oops, Something went wrong! Please try again later", "Ой, что-то пошло не так! Попробуйте позже" },
            { "*OpenChest?", "Открыть сундук за" },
            { "*Play Loto every day to get the maximum daily bonus", "Играйте в Лото каждый день, чтобы получить максимальный ежедневный бонус" },
            { "*RATING", "РЕЙТИНГ" },
            { "*Room is already full", "Комната уже заполнена" },
            { "*Sea", "Море" },
            { "*Sign in with social network account to keep your progress safe", "Войдите через социальную сеть, чтобы сохранить свой прогресс" },
            { "*Stop this!", "Хватит!" },
            { "*Success! Now your game progress is safe!", "Готово! Теперь ваш прогресс в безопасности!" },
            { "*Sure!", "Конечно!" },
            { "*The more tickets you have, the higher your chance to win", "Чем больше у вас билетов, тем выше шанс на победу" },
            { "*ThisItemCanBeAcquiredFrom", "Этот предмет можно получить в теме " },
            { "*UnableToConnect.YouWillBePromptedAgain.Quit?", "Не удалось подключиться. Вам предложат это снова позже. Выйти?" },
            { "*UnableToOpenChest", "Не удалось открыть сундук" },
            { "*UnableToOpenChestDueToTimeout", "Не удалось открыть сундук: сервер не ответил вовремя" },
            { "*UnableToOpenChestInsufficientMoney", "Недостаточно монет, чтобы открыть сундук" },
            { "*Use Crossed barrel special ability to place token on the missed number", "Используйте способность «Зачёркнутый бочонок», чтобы поставить фишку на пропущенное число" },
            { "*Use Lamp special ability to highlight current numbers", "Используйте способность «Лампа», чтобы подсветить текущие числа" },
            { "*Using the special abilities increase your chances of winning", "Особые способности повышают ваши шансы на победу" },
            { "*Village", "Деревня" },
            { "*WaitingForPlayer", "Ожидание игрока..." },
            { "*You are offline", "Нет подключения к сети" },
            { "*You have been disconnected", "Вы были отключены" },
            { "*chestCoins", "монет" },
            { "*gold coins", "золотых монет" },
            { "*silver coins", "серебряных монет" },
        };
    }
}

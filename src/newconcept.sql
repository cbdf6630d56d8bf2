-- 小学英语 本地数据库结构（newconcept.db）
CREATE TABLE voa(voaId INTEGER PRIMARY KEY, title, titleCn, descCn, pic, sound, readCount, series INTEGER, category INTEGER, sentenceNum INTEGER DEFAULT 0, download INTEGER DEFAULT 0, createTime);
CREATE TABLE voaText(voaId INTEGER, paraId, idIndex, sentenceCn, sentence, imgWords, imgPath, timing, endTiming);
CREATE TABLE talk_show_words(book_id, unit_id, word, pron, def, Sentence, Sentence_cn, Sentence_audio);
CREATE TABLE voa_word(word, def);
CREATE TABLE newword(word, pron, word_cn, audio, sentence, sentence_cn);
CREATE TABLE userLogin(loginName, password);
CREATE TABLE levelsNumber(uid, bookID, passNums);
CREATE TABLE word_break(testId INTEGER, score INTEGER, userAnswer, testMode, lessonId INTEGER, testTime, lesson INTEGER);
CREATE TABLE draft_box(id INTEGER PRIMARY KEY AUTOINCREMENT, voa_id, file, num, start, time);
CREATE TABLE agree(agree);
